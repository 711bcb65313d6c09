/*
 * A toolbar-style button control that paints its own face: a one- or two-pixel bevel, raised or
 * sunken, and then a single image, an entry from one of two image lists, or a centered caption.
 * Every public property stores its value and invalidates, so the next OnPaint shows it. The mouse
 * handlers set a pressed flag that OnPaint combines with Down to pick the sunken look, and
 * OnEnabledChanged repaints because the image drawn depends on Enabled.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace GarroTix.Controls {
public class SpeedButton : System.Windows.Forms.Control
{
private ImageList normalImages;
private ImageList disabledImages;
private int buttonIndex;
private bool isDown;
private bool isFlat;
private bool isPressed;
private int bevelSize;
private string caption;
private Image image;
private Color transparentColor;
private bool showDisabled;
private bool scaleImages;

public SpeedButton (  )
{
// With standard double-click off, a fast second click arrives as another click instead of a
// double-click.
SetStyle(ControlStyles.StandardDoubleClick, false);
DoubleBuffered = true;
ResizeRedraw = true;
// Pixels of this color are keyed out when the Image property is drawn; image-list entries are
// drawn without the key.
transparentColor = Color.FromKnownColor(KnownColor.Magenta);
this.Width = 25;
this.Height = 25;
// -1 means no image-list entry, so a button with no Image shows its caption.
buttonIndex = -1;
bevelSize = 2;
scaleImages = true;
normalImages = null;
disabledImages = null;
image = null;
isPressed = false;
caption = string.Empty;
isDown = false;
isFlat = false;
BackColor = Color.FromKnownColor(KnownColor.ButtonFace);
ForeColor = Color.FromKnownColor(KnownColor.WindowText);
// The font family name comes from string resource 1; the size is 8 point.
this.Font = new Font(EmbeddedResources.ResourceStrings.ReadString(1), 8, FontStyle.Regular, GraphicsUnit.Point);
}

[NotifyParentProperty(true)]
[RefreshProperties(RefreshProperties.Repaint)]
[Description("Set to true to force the image to fill the button area less the pixels needed for the button outline." )]
public bool ScaleImages {
 get {
 return scaleImages;
 }
 set {
 scaleImages = value;
 Invalidate();
 }
}

[Description("Color used for background transparency." )]
[NotifyParentProperty(true)]
[RefreshProperties(RefreshProperties.Repaint)]
public Color Transparent {
 get {
 return transparentColor;
 }
 set {
 transparentColor = value;
 Invalidate();
 }
}

[RefreshProperties(RefreshProperties.Repaint)]
[Description("Set to show an enabled state using disabled appearance." )]
[NotifyParentProperty(true)]
public bool ShowDisabled {
 get {
 return showDisabled;
 }
 set {
 showDisabled = value;
 Invalidate();
 }
}

[NotifyParentProperty(true)]
[Description("Text to appear on the button." )]
[RefreshProperties(RefreshProperties.Repaint)]
public string Caption {
 get {
 return caption;
 }
 set {
 caption = value;
 Invalidate();
 }
}

[Description("Image for the button if not using an image list." )]
[RefreshProperties(RefreshProperties.Repaint)]
[NotifyParentProperty(true)]
public Image Image {
 get {
 return image;
 }
 set {
 image = value;
 Invalidate();
 }
}

[NotifyParentProperty(true)]
[RefreshProperties(RefreshProperties.Repaint)]
[Description("Image list for normal button state." )]
public ImageList ButtonsNormal {
 get {
 return normalImages;
 }
 set {
 normalImages = value;
 Invalidate();
 }
}

[Description("Image list for disabled button state." )]
[NotifyParentProperty(true)]
[RefreshProperties(RefreshProperties.Repaint)]
public ImageList ButtonsDisabled {
 get {
 return disabledImages;
 }
 set {
 disabledImages = value;
 Invalidate();
 }
}

[RefreshProperties(RefreshProperties.Repaint)]
[NotifyParentProperty(true)]
[Description("Image index if using an image list." )]
public int ButtonIndex {
 get {
 return buttonIndex;
 }
 set {
 buttonIndex = value;
 Invalidate();
 }
}

[RefreshProperties(RefreshProperties.Repaint)]
[NotifyParentProperty(true)]
[Description("Set to true to lock the button in a down state." )]
public bool Down {
 get {
 return isDown;
 }
 set {
 isDown = value;
 Invalidate();
 }
}

[RefreshProperties(RefreshProperties.Repaint)]
[Description("Set to true to lock the button in a flat state." )]
[NotifyParentProperty(true)]
public bool Flat {
 get {
 return isFlat;
 }
 set {
 isFlat = value;
 Invalidate();
 }
}

[Description("Width of the 3d frame around the button." )]
[RefreshProperties(RefreshProperties.Repaint)]
[NotifyParentProperty(true)]
public int BevelSize {
 get {
 return bevelSize;
 }
 set {
 bevelSize = value;
 Invalidate();
 }
}

protected override void OnPaint ( PaintEventArgs e )
{
bool drawDown;
Rectangle bounds;
Brush backBrush;
Brush foreBrush;
Pen lightLightPen;
Pen lightPen;
Pen darkPen;
Pen darkDarkPen;
Point topLeft;
Point topRight;
Point bottomLeft;
Point bottomRight;
int left, top;

base.OnPaint(e);
// The face is drawn sunken while a mouse button is held on the control or while Down is true.
drawDown = isPressed;
if ( isDown == true ) {
drawDown = true;
}
bounds = new Rectangle(0, 0, this.Width, this.Height);
backBrush = new SolidBrush(this.BackColor);
foreBrush = new SolidBrush(this.ForeColor);
lightLightPen = new Pen(Color.FromKnownColor(KnownColor.ControlLightLight), 1);
lightPen = new Pen(Color.FromKnownColor(KnownColor.ControlLight), 1);
darkPen = new Pen(Color.FromKnownColor(KnownColor.ControlDark), 1);
darkDarkPen = new Pen(Color.FromKnownColor(KnownColor.ControlDarkDark), 1);
topLeft = new Point(0, 0);
topRight = new Point(Width - 1, 0);
bottomLeft = new Point(0, Height - 1);
bottomRight = new Point(Width - 1, Height - 1);
e.Graphics.FillRectangle(backBrush, bounds);
// BevelSize only decides here whether a frame is drawn; the frame is one line wide when Flat and
// two otherwise, whatever the value.
if ( bevelSize > 0 ) {
if ( drawDown == false ) {
if ( isFlat == true ) {
e.Graphics.DrawLine(lightLightPen, topLeft, topRight);
e.Graphics.DrawLine(lightLightPen, topLeft, bottomLeft);
e.Graphics.DrawLine(darkDarkPen, topRight, bottomRight);
e.Graphics.DrawLine(darkDarkPen, bottomRight, bottomLeft);
} else {
e.Graphics.DrawLine(lightLightPen, topLeft, topRight);
e.Graphics.DrawLine(lightLightPen, topLeft, bottomLeft);
// The corners move one pixel inward for the inner light ring, then back out before the outer dark
// lines are drawn.
topLeft.X = topLeft.X + 1;
topLeft.Y = topLeft.Y + 1;
topRight.X = topRight.X - 1;
topRight.Y += 1;
bottomLeft.X = bottomLeft.X + 1;
bottomLeft.Y -= 1;
e.Graphics.DrawLine(lightPen, topLeft, topRight);
e.Graphics.DrawLine(lightPen, topLeft, bottomLeft);
topRight.X = topRight.X + 1;
topRight.Y = topRight.Y - 1;
topLeft.X -= 1;
topLeft.Y = topLeft.Y - 1;
bottomLeft.X = bottomLeft.X - 1;
bottomLeft.Y += 1;
e.Graphics.DrawLine(darkDarkPen, topRight, bottomRight);
e.Graphics.DrawLine(darkDarkPen, bottomRight, bottomLeft);
// Inward again for the inner dark ring along the right and bottom edges.
topRight.X = topRight.X - 1;
topRight.Y += 1;
bottomRight.X = bottomRight.X - 1;
bottomRight.Y = bottomRight.Y - 1;
bottomLeft.X = bottomLeft.X + 1;
bottomLeft.Y = bottomLeft.Y - 1;
e.Graphics.DrawLine(darkPen, topRight, bottomRight);
e.Graphics.DrawLine(darkPen, bottomRight, bottomLeft);
}
} else {
// The sunken frame mirrors the raised one: dark lines on top and left, light lines on right and
// bottom.
if ( isFlat == true ) {
e.Graphics.DrawLine(darkDarkPen, topLeft, topRight);
e.Graphics.DrawLine(darkDarkPen, topLeft, bottomLeft);
e.Graphics.DrawLine(lightLightPen, topRight, bottomRight);
e.Graphics.DrawLine(lightLightPen, bottomRight, bottomLeft);
} else {
e.Graphics.DrawLine(darkDarkPen, topLeft, topRight);
e.Graphics.DrawLine(darkDarkPen, topLeft, bottomLeft);
topLeft.X = topLeft.X + 1;
topLeft.Y = topLeft.Y + 1;
topRight.X = topRight.X - 1;
topRight.Y = topRight.Y + 1;
bottomLeft.X += 1;
bottomLeft.Y = bottomLeft.Y - 1;
e.Graphics.DrawLine(darkPen, topLeft, topRight);
e.Graphics.DrawLine(darkPen, topLeft, bottomLeft);
topRight.X += 1;
topRight.Y = topRight.Y - 1;
topLeft.X = topLeft.X - 1;
topLeft.Y = topLeft.Y - 1;
bottomLeft.X = bottomLeft.X - 1;
bottomLeft.Y = bottomLeft.Y + 1;
e.Graphics.DrawLine(lightLightPen, topRight, bottomRight);
e.Graphics.DrawLine(lightLightPen, bottomRight, bottomLeft);
topRight.X = topRight.X - 1;
topRight.Y = topRight.Y + 1;
bottomRight.X = bottomRight.X - 1;
bottomRight.Y = bottomRight.Y - 1;
bottomLeft.X = bottomLeft.X + 1;
bottomLeft.Y = bottomLeft.Y - 1;
e.Graphics.DrawLine(lightPen, topRight, bottomRight);
e.Graphics.DrawLine(lightPen, bottomRight, bottomLeft);
}
}
}
if ( image != null ) {
int drawWidth, drawHeight;
int imageWidth = image.Width;
int imageHeight = image.Height;
System.Drawing.Imaging.ImageAttributes attributes = new System.Drawing.Imaging.ImageAttributes();
attributes.SetColorKey(transparentColor, transparentColor);
Rectangle destination;
bool stretch = scaleImages;
drawWidth = image.Width;
drawHeight = image.Height;
if ( scaleImages == true ) {
// The target leaves BevelSize plus one pixel on each side; on the default 25 by 25 button with
// bevel 2 that is 19 by 19.
drawWidth = Width - (bevelSize + 1) * 2;
drawHeight = Height - (bevelSize + 1) * 2;
// Images are only enlarged, never shrunk: a 16 by 16 image stretches to 19 by 19 at (3,3), while a
// 20 by 20 image keeps its size.
if ( drawWidth <= imageWidth || drawHeight <= imageHeight ) {
stretch = false;
}
}
if ( stretch == true ) {
left = (Width - drawWidth) / 2;
top = (Height - drawHeight) / 2;
destination = new Rectangle( left, top, drawWidth, drawHeight);
e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
// Disabled or ShowDisabled draws a grayed copy made by ToolStripRenderer, disposed right after
// drawing.
if ( Enabled == false || showDisabled == true ) {
Image disabledImage = ToolStripRenderer.CreateDisabledImage(image);
e.Graphics.DrawImage(disabledImage, destination, 0, 0, imageWidth, imageHeight, GraphicsUnit.Pixel, attributes);
disabledImage.Dispose();
} else {
e.Graphics.DrawImage(image, destination, 0, 0, imageWidth, imageHeight, GraphicsUnit.Pixel, attributes);
}
} else {
// Unstretched images keep their own size and are centered; one wider than the button gets a
// negative offset, e.g. 30 wide on 25 gives left -2, and overflows both edges.
drawWidth = image.Width;
drawHeight = image.Height;
left = (Width - drawWidth) / 2;
top = (Height - drawHeight) / 2;
destination = new Rectangle(left, top, drawWidth, drawHeight);
if ( Enabled == false || showDisabled == true ) {
Image disabledImage = ToolStripRenderer.CreateDisabledImage(image);
e.Graphics.DrawImage(disabledImage, destination, 0, 0, drawWidth, drawHeight, GraphicsUnit.Pixel, attributes);
disabledImage.Dispose();
} else {
e.Graphics.DrawImage(image, destination, 0, 0, drawWidth, drawHeight, GraphicsUnit.Pixel, attributes);
}
}
attributes.Dispose();
} else {
// The image lists are used only when Image is null and ButtonIndex is not negative; an index past
// the end of a list draws nothing.
if ( buttonIndex >= 0 ) {
if ( Enabled == true && normalImages != null && buttonIndex >= 0 ) {
if ( buttonIndex < normalImages.Images.Count ) {
left = (Width - normalImages.ImageSize.Width) / 2;
top = (Height - normalImages.ImageSize.Height) / 2;
// The list hands out a new copy on each read, so each copy is disposed after use.
Image listImage = normalImages.Images[ButtonIndex];
e.Graphics.DrawImage( listImage, new Rectangle(left, top, normalImages.ImageSize.Width, normalImages.ImageSize.Height));
listImage.Dispose();
}
}
// A disabled button draws a grayed copy of its entry from the disabled list; ShowDisabled has no
// effect on list images.
if ( Enabled == false && disabledImages != null && buttonIndex >= 0 ) {
if ( buttonIndex < disabledImages.Images.Count ) {
Image listImage = disabledImages.Images[ButtonIndex];
Image disabledImage = ToolStripRenderer.CreateDisabledImage(listImage);
listImage.Dispose();
left = (Width - disabledImages.ImageSize.Width) / 2;
top = (Height - disabledImages.ImageSize.Height) / 2;
e.Graphics.DrawImage( disabledImage, new Rectangle(left, top, disabledImages.ImageSize.Width, disabledImages.ImageSize.Height));
disabledImage.Dispose();
}
}
} else {
// The caption is drawn only when neither an image nor a list index is set, centered over the whole
// control without wrapping or clipping.
if ( caption.Length > 0 ) {
StringFormat format = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
format.LineAlignment = StringAlignment.Center;
format.Alignment = StringAlignment.Center;
e.Graphics.DrawString( caption, Font, foreBrush, bounds, format);
format.Dispose();
}
}
}
// Pens and brushes are created on every paint and released here.
foreBrush.Dispose();
foreBrush = null;
backBrush.Dispose();
backBrush = null;
lightLightPen.Dispose();
lightLightPen = null;
lightPen.Dispose();
lightPen = null;
darkPen.Dispose();
darkPen = null;
darkDarkPen.Dispose();
darkDarkPen = null;
}

protected override void OnMouseDown ( MouseEventArgs e )
{
// Any mouse button sets the pressed state, which lasts until the next mouse-up.
isPressed = true;
Invalidate();
base.OnMouseDown(e);
}

protected override void OnMouseUp ( MouseEventArgs e )
{
isPressed = false;
Invalidate();
base.OnMouseUp(e);
}

protected override void OnEnabledChanged ( System.EventArgs e )
{
Invalidate();
base.OnEnabledChanged(e);
}
}
}
