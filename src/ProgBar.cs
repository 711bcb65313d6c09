/*
 * Draws a horizontal progress bar. The left part, sized by where Position sits between MinValue
 * and MaxValue, is filled with FillColor, and the rest uses BackColor. An optional one-pixel
 * border and an optional centred percentage string are drawn on top. The setters keep min below
 * max and the position between them, and each accepted change repaints.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using EmbeddedResources;

namespace GarroTix.Controls {
	public class ProgBar : Control {
		bool showBorder;
		Color borderClr;
		Color fillClr;
		bool showPercent;
		bool inDesignMode;
		/// <summary>
		/// Setters keep min &lt; max and min &lt;= position &lt;= max. The defaults are 0, 100 and
		/// 50.
		/// </summary>
		long max;
		long min;
		long position;
		public ProgBar() : base() {
			DoubleBuffered = true;
			ResizeRedraw = true;
			fillClr = Color.FromArgb(192,192,192);
			ForeColor = Color.Black;
			BackColor = Color.White;
			borderClr = Color.Black;
			showPercent = true;
			showBorder = true;
			max = 100;
			min = 0;
			position = 50;
			base.Width = 100;
			base.Height = 25;
			inDesignMode = false;
		}
		[Description("Maximum value for the progress range."),
		RefreshProperties(RefreshProperties.Repaint),
		NotifyParentProperty(true)]
		public long MaxValue {
			get {return max;}
			set {
				// A value at or below min is ignored silently. Lowering max pulls position down
				// with it.
				if (value > min) {
					max = value;
					if (position > max) position = max;
					Invalidate();
				}
			}
		}
		[Description("Minmum value for the progress range."),
		RefreshProperties(RefreshProperties.Repaint),
		NotifyParentProperty(true)]
		public long MinValue {
			get {return min;}
			set {
				// A value at or above max is ignored. Raising min pulls position up with it.
				if (value < max) {
					min = value;
					if (position < min) position = min;
					Invalidate();
				}
			}
		}
		[Description("Current position of the progress range."),
		RefreshProperties(RefreshProperties.Repaint),
		NotifyParentProperty(true)]
		public long Position {
			get {return position;}
			set {
				// Out-of-range positions are dropped rather than clamped, so the old position
				// stays.
				if (value < min) return;
				if (value > max) return;
				position = value;
				Invalidate();
			}
		}
		[Description("Color of border lines if the border is enabled."),
		RefreshProperties(RefreshProperties.Repaint),
		NotifyParentProperty(true)]
		public Color BorderColor {
			get {return borderClr;}
			set {
				if (borderClr != value) {
					borderClr = value;
					Invalidate();
				}
			}
		}
		[Description("Fill color for the progress bar completed area."),
		RefreshProperties(RefreshProperties.Repaint),
		NotifyParentProperty(true)]
		public Color FillColor {
			get {return fillClr;}
			set {
				if (fillClr != value) {
					fillClr = value;
					Invalidate();
				}
			}
		}
		[Description("True = enable border around the progress bar."),
		RefreshProperties(RefreshProperties.Repaint),
		NotifyParentProperty(true)]
		public bool ShowBorder {
			get {return showBorder;}
			set {
				if (value != showBorder) {
					showBorder = value;
					Invalidate();
				}
			}
		}
		[Description("True = show percent completed in the progress bar."),
		RefreshProperties(RefreshProperties.Repaint),
		NotifyParentProperty(true)]
		public bool ShowPercent {
			get {return showPercent;}
			set {
				if (value != showPercent) {
					showPercent = value;
					Invalidate();
				}
			}
		}
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if (inDesignMode) return;
			long range;
			double perc, span;
			int percent;
			int inset,top,fillMax,left,idx;
			// This guard keeps the division below from being by zero and skips painting a control
			// with no area.
			range = max - min;
			if (range <= 0 || Width <= 0 || Height <= 0) return;
			perc = (double) (position - min) / range;
			// Math.Round rounds halves to even, so 12.5 shows as 12. The clamps only matter if
			// position has left the range.
			percent = (int) Math.Round(perc * 100);
			if (percent < 0) percent = 0;
			if (percent > 100) percent = 100;
			fillMax = Width;
			left = 0;
			inset = 0;
			top = 0;
			if (showBorder) {
				fillMax = fillMax - 2;
				left++;
				top++;
				inset = 2;
			}
			span = Width;
			if (showBorder) span -= 2;
			// The fill width is scaled from the inner span, not from percent. With width 100, a
			// border and position 50 of 0 to 100, span is 98 and idx is 49.
			idx = (int) Math.Round(perc * span, 0);
			if (idx < 0) idx = 0;
			if (idx > fillMax) idx = fillMax;
			Brush fill = new SolidBrush(fillClr);
			Brush back = new SolidBrush(BackColor);
			SolidBrush border = new SolidBrush(borderClr);
			Brush fore = new SolidBrush(ForeColor);
			Pen pen = new Pen(border);
			// In that example the fill rectangle is (1,1,49,23) and the back rectangle is
			// (50,1,49,23). Together they cover the inside of the border exactly.
			if (idx > 0) e.Graphics.FillRectangle(fill, new Rectangle(left, top, idx, Height - inset));
			if (idx < Width) e.Graphics.FillRectangle(back, new Rectangle(left + idx, top, Width - inset - idx, Height - inset));
			Point[] pts = new Point[5];
			if (showBorder) {
				pts[0].X = 0;
				pts[0].Y = 0;
				pts[1].X = Width - 1;
				pts[1].Y = 0;
				pts[2].X = Width - 1;
				pts[2].Y = Height - 1;
				pts[3].X = 0;
				pts[3].Y = Height - 1;
				pts[4].X = 0;
				pts[4].Y = 0;
				// The fifth point repeats the first, so the outline closes on the top-left corner.
				e.Graphics.DrawPolygon(pen, pts);
			}
			if (showPercent) {
				StringFormat fmt = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
				fmt.LineAlignment = StringAlignment.Center;
				fmt.Alignment = StringAlignment.Center;
				Rectangle rect;
				if (showBorder) {
					rect = new Rectangle(1,1,Width-1, Height-1);
				} else {
					rect = new Rectangle(0,0,Width,Height);
				}
				// A resource string is appended to the rounded percentage. NoClip lets the text
				// overflow the bar rather than being cut off.
				e.Graphics.DrawString(percent.ToString()+ResourceStrings.ReadString(21), Font, fore, rect, fmt);
				fmt.Dispose();
			}
			pen.Dispose();
			fill.Dispose();
			back.Dispose();
			fore.Dispose();
			border.Dispose();
		}
		protected override void OnEnabledChanged(EventArgs e) {
			base.OnEnabledChanged(e);
			Invalidate();
		}
	}
}
