/*
 * Paints a square colour swatch whose body is the back colour, or the system Control colour with a
 * resource string centred on it in the fore colour when the back colour is Transparent. On every
 * paint a bevelled frame of BorderWidth one-pixel ForeColor lines is drawn inward from the edges.
 * Resizing, the BorderWidth setter and enabled changes repaint it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using EmbeddedResources;

namespace GarroTix.Controls {
	public class NSwatch : Control {
		int bwidth;
		BorderStyle bstyle;
		public NSwatch() : base() {
			// Starts as a 25 by 25 square with a one-pixel frame.
			base.Width = 25;
			base.Height = 25;
			bwidth = 1;
			bstyle = BorderStyle.Fixed3D;
			DoubleBuffered = true;
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
		}
		public BorderStyle BorderStyle {
			get {return bstyle;}
			set {bstyle = value;}
		}
		public int BorderWidth {
			get {return bwidth;}
			set {
            	bwidth = value;
				Invalidate();
			}
		}
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			int lbwid; 
			Rectangle rect;
			Brush fill;
			bool transp;
			Pen linepen;
			
			lbwid = bwidth;
			rect = new Rectangle(0,0,Width, Height);
			// A Transparent back colour isn't used as the fill; this flag picks the Control colour
			// instead and turns on the centred text below.
			transp = BackColor ==
				Color.FromKnownColor(KnownColor.Transparent);
			fill = transp ?
				new SolidBrush(Color.FromKnownColor(KnownColor.Control)) :
				new SolidBrush(BackColor);
			linepen = new Pen(ForeColor, 1);
		
			Point pt1 = new Point(0,0);
            Point pt2 = new Point(Width - 1,0);
			Point pt3 = new Point(0,Height - 1);
			Point pt4 = new Point(Width - 1,Height - 1);
			e.Graphics.FillRectangle(fill, rect);
			// Each pass draws one top line, then moves both ends one pixel inward and down, so the
			// lines nest into a bevel. With BorderWidth 2 on a 25-pixel square this draws
			// (0,0)-(24,0) and then (1,1)-(23,1). A width of 0 draws nothing.
			for (int n = lbwid; n-- > 0;) {
				e.Graphics.DrawLine(linepen, pt1, pt2);
				pt1.X++;
				pt2.X--;
				pt1.Y++;
				pt2.Y++;
			}
			// Undoes the loop's moves, so pt1 and pt2 are back at the top corners for the left and
			// right edges below.
			pt1.X -= lbwid;
			pt2.X += lbwid;
			pt1.Y -= lbwid;
			pt2.Y -= lbwid;
			for (int n = lbwid; n-- > 0;) {
				e.Graphics.DrawLine(linepen, pt3, pt4);
				pt3.X++;
				pt4.X--;
				pt3.Y--;
				pt4.Y--;
			}
			pt3.X -= lbwid;
			pt4.X += lbwid;
			pt3.Y += lbwid;
			pt4.Y += lbwid;
			// The left edge runs from pt1 down to pt3 and narrows from both ends. The right-edge
			// loop after it needs no reset, because the points are not used again.
			for (int n = lbwid; n-- > 0;) {
				e.Graphics.DrawLine(linepen, pt1, pt3);
				pt1.X++;
				pt3.X++;
				pt1.Y++;
				pt3.Y--;
			}
			pt1.X -= lbwid;
			pt3.X -= lbwid;
			pt1.Y -= lbwid;
			pt3.Y += lbwid;
			for (int n = lbwid; n-- > 0;) {
				e.Graphics.DrawLine(linepen, pt2, pt4);
				pt2.X--;
				pt4.X--;
				pt2.Y++;
				pt4.Y--;
			}
			if (transp) {
				Brush bfore = new SolidBrush(ForeColor);
				// NoWrap and NoClip keep the text on one line even when it is wider than the
				// swatch.
				StringFormat stringFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
				stringFormat.LineAlignment = StringAlignment.Center;
				stringFormat.Alignment = StringAlignment.Center;
				e.Graphics.DrawString(ResourceStrings.ReadString(12), Font, bfore, rect ,stringFormat);
				bfore.Dispose();
				bfore = null;
				stringFormat.Dispose();
			}
			fill.Dispose();
			fill = null;
			linepen.Dispose();
			linepen = null;
		}
		protected override void OnEnabledChanged(EventArgs e) {
			base.OnEnabledChanged(e);
			Invalidate();
		}
	}
}
