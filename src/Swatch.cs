/*
 * A color swatch control that fills its area with BackColor and draws a ForeColor border
 * BorderWidth pixels thick. When BackColor is the Transparent known color it fills with the system
 * Control color instead and centers a text read from string resource 12.
 */
using System.Windows.Forms;
using System.Drawing;

namespace GarroTix.Controls {
public class Swatch : System.Windows.Forms.Control
{
private int borderWidth;

public Swatch (  )
{
this.Width = 25;
this.Height = 25;
borderWidth = 1;
SetStyle(ControlStyles.SupportsTransparentBackColor, true);
SetStyle(ControlStyles.ResizeRedraw, true);
}

public int BorderWidth {
 get {
 return borderWidth;
 }
 set {
 borderWidth = value;
 Invalidate();
 }
}

protected override void OnPaint ( PaintEventArgs e )
{
int border;
Rectangle bounds;
Brush backBrush;
bool transparent;
Pen pen;
Point topLeft;
Point topRight;
Point bottomLeft;
Point bottomRight;
int count;

border = borderWidth;
bounds = new Rectangle(0, 0, this.Width, this.Height);
transparent = BackColor == Color.FromKnownColor(KnownColor.Transparent);
if ( transparent == false ) {
backBrush = new System.Drawing.SolidBrush(BackColor);
} else {
backBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control));
}
pen = new Pen(this.ForeColor, 1);
topLeft = new Point(0, 0);
topRight = new Point(Width - 1, 0);
bottomLeft = new Point(0, Height - 1);
bottomRight = new Point(Width - 1, Height - 1);
e.Graphics.FillRectangle(backBrush, bounds);
count = border;
// Each pass draws one line and steps both ends one pixel inward, so a border of 2 on a 25-wide
// swatch draws row 0 from x 0 to 24 and row 1 from x 1 to 23; a zero or negative width draws
// nothing.
while ( count-- > 0 ) {
e.Graphics.DrawLine(pen, topLeft, topRight);
topLeft.X = topLeft.X + 1;
topRight.X = topRight.X - 1;
topLeft.Y += 1;
topRight.Y += 1;
}
// The points go back to the corners so the next side starts from the outer edge.
topLeft.X -= border;
topRight.X += border;
topLeft.Y = topLeft.Y - border;
topRight.Y = topRight.Y - border;
count = border;
while ( count-- > 0 ) {
e.Graphics.DrawLine(pen, bottomLeft, bottomRight);
bottomLeft.X += 1;
bottomRight.X = bottomRight.X - 1;
bottomLeft.Y -= 1;
bottomRight.Y -= 1;
}
bottomLeft.X = bottomLeft.X - border;
bottomRight.X = bottomRight.X + border;
bottomLeft.Y = bottomLeft.Y + border;
bottomRight.Y += border;
count = border;
// The sides step the same way, each inner line shorter at both ends, so the four sides meet in
// diagonal corner joints.
while ( count-- > 0 ) {
e.Graphics.DrawLine(pen, topLeft, bottomLeft);
topLeft.X = topLeft.X + 1;
bottomLeft.X = bottomLeft.X + 1;
topLeft.Y += 1;
bottomLeft.Y -= 1;
}
topLeft.X = topLeft.X - border;
bottomLeft.X = bottomLeft.X - border;
topLeft.Y = topLeft.Y - border;
bottomLeft.Y = bottomLeft.Y + border;
count = border;
while ( count-- > 0 ) {
e.Graphics.DrawLine(pen, topRight, bottomRight);
topRight.X = topRight.X - 1;
bottomRight.X = bottomRight.X - 1;
topRight.Y = topRight.Y + 1;
bottomRight.Y = bottomRight.Y - 1;
}
if ( transparent == true ) {
Brush textBrush = new System.Drawing.SolidBrush(this.ForeColor);
StringFormat format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
format.LineAlignment = StringAlignment.Center;
format.Alignment = StringAlignment.Center;
e.Graphics.DrawString( EmbeddedResources.ResourceStrings.ReadString(12), Font, textBrush, bounds, format);
textBrush.Dispose();
textBrush = null;
format.Dispose();
}
backBrush.Dispose();
backBrush = null;
pen.Dispose();
pen = null;
}
}
}
