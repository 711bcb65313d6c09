/*
 * Draws a filled rectangle with a beveled edge of adjustable thickness, either raised or sunken.
 * Both properties store their value and invalidate the control, and resizing or enabling also
 * invalidates, so each change ends in OnPaint. OnPaint rebuilds the whole picture from Width,
 * Height, BackColor and the two fields. It fills the background first, then draws each edge as
 * nested one-pixel lines in a fixed order: top, bottom, left, right.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace GarroTix.Controls
{
	public class BevelFrame : Control
	{
		/// <summary>
		/// Bevel thickness in pixels; any int is stored, but painting treats a negative value as
		/// zero.
		/// </summary>
		private	int				bevelSize;
		/// <summary>
		/// When true, top and left use the shadow color and bottom and right the highlight color;
		/// when false the two colors swap.
		/// </summary>
		private	bool			isSunken;

		public BevelFrame()
		{
// Double buffering keeps the full background fill and the line drawing that follows from
// flickering on each repaint.
this.DoubleBuffered = true;
			Width = 25;
			Height = 25;

			bevelSize = 1;
			isSunken = true;

			BackColor = Color.FromKnownColor(KnownColor.ButtonFace);
			ForeColor = Color.FromKnownColor(KnownColor.WindowText);
			Font = new Font("Arial", 8);
		}

		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Description("Size of the bevel border.")]
		public int BevelSize
		{
			get {
				return bevelSize;
			}
			set {
				// No range check here; a negative size is clamped only at paint time.
				bevelSize = value;
				Invalidate();
			}
		}

		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Description("Set to True to make the bevel have a sunken appearance.")]
		public bool Sunken
		{
			get {
				return isSunken;
			}
			set {
				isSunken = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// bevel size
			int				sz = Math.Max(bevelSize, 0);

			// client area
			Rectangle		r = new Rectangle(0, 0, Width, Height);

			Brush	bBrush = new SolidBrush(BackColor);

			Pen		rLine = new Pen(Color.FromKnownColor(KnownColor.ButtonHighlight), 1);
			Pen		bLine = new Pen(Color.FromKnownColor(KnownColor.ButtonShadow), 1);

			// Corners are inclusive pixel coordinates, hence the minus one; each edge loop moves a
			// pair of them one pixel inward per step.
			Point	tl = new Point(0, 0);
			Point	tr = new Point(Width - 1, 0);
			Point	bl = new Point(0, Height - 1);
			Point	br = new Point(Width - 1, Height - 1);

			// paint background
			e.Graphics.FillRectangle(bBrush, r);

			if (!isSunken) {
				// paint bevel edge

				// top
				for (int i = sz; i-- != 0;) {
					// Runs exactly sz times, and the clamp above keeps a negative size from
					// looping. With sz 2 and Width 25 this draws (0,0)-(24,0), then (1,1)-(23,1).
					e.Graphics.DrawLine(rLine, tl, tr);
					tl.X	+= 1;
					tr.X	-= 1;
					tl.Y	+= 1;
					tr.Y	+= 1;
				}

				// Undo the inward steps so the later loops start from the outer corners again; the
				// left edge reuses tl and the right edge reuses tr.
				tl.X	-= sz;
				tr.X	+= sz;
				tl.Y	-= sz;
				tr.Y	-= sz;

				for (int i = sz; i-- != 0;) {
					e.Graphics.DrawLine(bLine, bl, br);
					bl.X	+= 1;
					br.X	-= 1;
					bl.Y	-= 1;
					br.Y	-= 1;
				}

				// bevel left
				bl.X	-= sz;
				// Restore the bottom corners, because the left and right loops start from them.
				br.X	+= sz;
				bl.Y	+= sz;
				br.Y	+= sz;

				for (int i = sz; i-- != 0;) {
					e.Graphics.DrawLine(rLine, tl, bl);
					tl.X	+= 1;
					bl.X	+= 1;
					tl.Y	+= 1;
					bl.Y	-= 1;
				}

				tl.X	-= sz;
				bl.X	-= sz;
				tl.Y	-= sz;
				bl.Y	+= sz;

				for (int i = sz; i-- != 0;) {
					// Drawn last, so the side edges paint over the ends of the top and bottom
					// lines at the corners.
					e.Graphics.DrawLine(bLine, tr, br);
					tr.X	-= 1;
					br.X	-= 1;
					tr.Y	+= 1;
					br.Y	-= 1;
				}
			}
			else	// isSunken
			{
				// paint bevel edge

				// top
				for (int i = sz; i-- != 0;) {
					// Same geometry as the raised branch, with the two pens swapped.
					e.Graphics.DrawLine(bLine, tl, tr);
					tl.X	+= 1;
					tr.X	-= 1;
					tl.Y	+= 1;
					tr.Y	+= 1;
				}

				tl.X	-= sz;
				tr.X	+= sz;
				tl.Y	-= sz;
				tr.Y	-= sz;

				for (int i = sz; i-- != 0;) {
					e.Graphics.DrawLine(rLine, bl, br);
					bl.X	+= 1;
					br.X	-= 1;
					bl.Y	-= 1;
					br.Y	-= 1;
				}

				// bevel left
				bl.X	-= sz;
				br.X	+= sz;
				bl.Y	+= sz;
				br.Y	+= sz;

				for (int i = sz; i-- != 0;) {
					e.Graphics.DrawLine(bLine, tl, bl);
					tl.X	+= 1;
					bl.X	+= 1;
					tl.Y	+= 1;
					bl.Y	-= 1;
				}

				tl.X	-= sz;
				bl.X	-= sz;
				tl.Y	-= sz;
				bl.Y	+= sz;

				for (int i = sz; i-- != 0;) {
					e.Graphics.DrawLine(rLine, tr, br);
					tr.X	-= 1;
					br.X	-= 1;
					tr.Y	+= 1;
					br.Y	-= 1;
				}
			}	// isSunken

			// The brush and pens are created on every paint and released here.
			bBrush.Dispose();
			bBrush = null;

			rLine.Dispose();
			rLine = null;

			bLine.Dispose();
			bLine = null;

		}	// OnPaint()

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// The corner points come from Width and Height, so a resize must repaint.
			Invalidate();
		}

	}	// class BevelFrame
}	// namespace
