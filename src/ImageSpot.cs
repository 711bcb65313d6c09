/*
 * Draws one picture centered on a solid background. The picture comes from the Image property, or
 * from the ImageList entry at ImageIndex when Image is null. Every setter stores its value and
 * calls Invalidate, so all drawing happens in OnPaint on the next repaint. The Image path keys out
 * the Transparent color and may stretch the picture, while the list path draws at the list's
 * ImageSize with no color key.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
namespace GarroTix.Controls {
  public class ImageSpot : System.Windows.Forms.Control {
    private System.Windows.Forms.ImageList mlImages;

    [Description("Image index if using an image list.")]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public int ImageIndex {
      get {
        return mnImageIndex;
      }
      set {
        mnImageIndex = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// The constructor sets this to -1, and any negative value draws nothing from the list.
    /// </summary>
    private int mnImageIndex;

    [Description("Image list for multiple spots.")]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public System.Windows.Forms.ImageList Images {
      get {
        return mlImages;
      }
      set {
        mlImages = value;
        this.Invalidate();
      }
    }

    [Description("Image for the spot if not using an image list.")]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public Image Image {
      get {
        return moImage;
      }
      set {
        moImage = value;
        this.Invalidate();
      }
    }

    private Image moImage;

    [Description("Color used for background transparency.")]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public Color Transparent {
      get {
        return moTransparent;
      }
      set {
        moTransparent = value;
        this.Invalidate();
      }
    }

    private Color moTransparent;

    [Description("Set to true to force the image to fill the button area less the pixels needed for the button outline.")]
    [NotifyParentProperty(true)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public bool ScaleImages {
      get {
        return mbScaleImages;
      }
      set {
        mbScaleImages = value;
        this.Invalidate();
      }
    }

    private bool mbScaleImages;

    public ImageSpot() : base() {
      SetStyle(ControlStyles.StandardDoubleClick, false);
      DoubleBuffered = true;
      ResizeRedraw = true;
      // Magenta pixels in Image are keyed out by default.
      moTransparent = Color.FromKnownColor(KnownColor.Magenta);
      Width = 25;
      Height = 25;
      mnImageIndex = -1;
      mbScaleImages = true;
      mlImages = null;
      moImage = null;
      BackColor = Color.FromKnownColor(KnownColor.ButtonFace);
      ForeColor = Color.FromKnownColor(KnownColor.WindowText);
    }

    protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);
      int x, y;
      Rectangle oRect;
      Brush oBrush;
      int nImageWidth;
      int nImageHeight;

      oRect = new Rectangle(0, 0, this.Width, this.Height);
      oBrush = new SolidBrush(this.BackColor);

      // The whole client area is filled with BackColor first, so pixels the image leaves uncovered
      // or keys out show the background.
      e.Graphics.FillRectangle(oBrush, oRect);

      if (moImage != null) {
        int drawWidth, drawHeight;
        nImageWidth = moImage.Width;
        nImageHeight = moImage.Height;

        ImageAttributes att = new ImageAttributes();
        // A key range from the color to itself makes only that exact color transparent.
        att.SetColorKey(moTransparent, moTransparent);

        Rectangle rect;
        bool bScaleImage = mbScaleImages;
        drawWidth = moImage.Width;
        drawHeight = moImage.Height;
        if (mbScaleImages) {
          drawWidth = this.Width;
          drawHeight = this.Height;
          // Scaling only enlarges: unless the control is larger than the image in both dimensions,
          // the image is drawn at native size. For example, a 16x16 image in a 25x25 control is
          // stretched to 25x25, while a 32x16 image stays unscaled.
          if (drawWidth <= nImageWidth || drawHeight <= nImageHeight) {
            bScaleImage = false;
          }
        }

        if (bScaleImage) {
          // Scale up
          x = (Width - drawWidth) / 2;
          y = (Height - drawHeight) / 2;
          // In this branch drawWidth and drawHeight equal the control size, so x and y are 0 and
          // the image fills the control.
          rect = new Rectangle(x, y, drawWidth, drawHeight);
          e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
          e.Graphics.DrawImage(moImage, rect, 0, 0, nImageWidth, nImageHeight, GraphicsUnit.Pixel, att);
        } else {
          drawWidth = moImage.Width;
          drawHeight = moImage.Height;
          // Integer division centers the image, and a larger image gets a negative offset with its
          // edges clipped: width 32 in 25 gives x = -3.
          x = (Width - drawWidth) / 2;
          y = (Height - drawHeight) / 2;
          rect = new Rectangle(x, y, drawWidth, drawHeight);
          e.Graphics.DrawImage(moImage, rect, 0, 0, drawWidth, drawHeight, GraphicsUnit.Pixel, att);
        }
        att.Dispose();
      } else {
        // Nothing is drawn when the index is negative, the list is null or the index is past the
        // last entry.
        if (mnImageIndex >= 0 && mlImages != null && mnImageIndex >= 0) {
          if (mnImageIndex < mlImages.Images.Count) {
            x = (this.Width - mlImages.ImageSize.Width) / 2;
            y = (this.Height - mlImages.ImageSize.Height) / 2;
            // The list hands out a new copy on each read, so it is disposed after drawing.
            Image oListImage = mlImages.Images[mnImageIndex];
            e.Graphics.DrawImage(oListImage, new Rectangle(x, y, mlImages.ImageSize.Width, mlImages.ImageSize.Height));
            oListImage.Dispose();
          }
        }
      }

      oBrush.Dispose();
      oBrush = null;
    }

  }
}
