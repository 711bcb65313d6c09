/*
 * A panel that draws a three-dimensional border with a chosen style on the chosen sides, then
 * fills its interior with BackColor. Both properties invalidate only when the value actually
 * changes, and resize and focus changes also request a repaint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace GarroTix.Controls
{
	public class BorderPanel :  Panel
	{
		private	Border3DSide	bSide;
		private	Border3DStyle	bStyle;

		public BorderPanel()
		{
this.DoubleBuffered = true;
			bSide = Border3DSide.All;
			bStyle = Border3DStyle.Etched;
		}

		[Description("Specifies the sides of a rectangle to apply a three-dimensional border to.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public Border3DSide BorderSide
		{
			get {
				return bSide;
			}
			set {
				// Assigning the current value causes no repaint; the style setter below works the
				// same way.
				if (bSide != value)
				{
					this.bSide = value;
					Invalidate();
				}
			}
		}

		[Description("Specifies the style of a three-dimensional border.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public Border3DStyle Border3DStyle
		{
			get {
				return bStyle;
			}
			set {
				if (this.bStyle != value)
				{
					this.bStyle = value;
					Invalidate();
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, bStyle, bSide);
			Rectangle		innerRect = ClientRectangle;

			// A negative inflate shrinks each side by 2, so a 100x50 client area fills the 96x46
			// rectangle at (2,2). The inset is the same whichever sides BorderSide selects.
			innerRect.Inflate(new Size(-2, -2));

			Brush brush = new SolidBrush(BackColor);
			e.Graphics.FillRectangle(brush, innerRect);
			brush.Dispose();
		}

		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize(eventargs);
			Invalidate();
		}

		protected override void OnGotFocus(System.EventArgs e)
		{
			base.OnGotFocus(e);
			this.Invalidate();
		}

		protected override void OnLostFocus(System.EventArgs e)
		{
			base.OnLostFocus(e);
			this.Invalidate();
		}

	}
}
