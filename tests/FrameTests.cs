/*
 * Pixel tests for BevelFrame, BorderPanel, Swatch and NSwatch. Each control is shown, captured
 * with UI.Snap and checked with UI.Is at points on its edges and inside. The points assume the
 * default size puts the far edge at pixel 24. UI.Resized checks that a control paints correctly
 * after its size changes.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace GarroTix.Controls.Tests
{
    public class FrameTests
    {
        /// <summary>
        /// The system button colours, which a raised bevel uses for its top-left and bottom-right
        /// edges.
        /// </summary>
        static readonly Color Highlight = SystemColors.ButtonHighlight, Shadow = SystemColors.ButtonShadow;

        [Fact]
        public void BevelFrameDrawsBevelSizeLinesRaisedOrSunken()
        {
            var frame = new BevelFrame { BevelSize = 2, Sunken = false };
            using (UI.Show(frame))
            {
                using (Bitmap b = UI.Snap(frame))
                {
                    // BevelSize 2 draws two lines per side: rows and columns 0 and 1 are light at
                    // top and left and dark at bottom and right, and offset 2 is already the back
                    // colour.
                    foreach (int i in new[] { 0, 1 })
                    {
                        Assert.True(UI.Is(Highlight, b.GetPixel(12, i)));
                        Assert.True(UI.Is(Highlight, b.GetPixel(i, 12)));
                        Assert.True(UI.Is(Shadow, b.GetPixel(12, 24 - i)));
                        Assert.True(UI.Is(Shadow, b.GetPixel(24 - i, 12)));
                    }
                    Assert.True(UI.Is(frame.BackColor, b.GetPixel(12, 2)));
                    Assert.True(UI.Is(frame.BackColor, b.GetPixel(22, 12)));
                }
                // Sunken swaps the two colours: shadow on top and left, highlight on bottom and
                // right.
                frame.Sunken = true;
                using (Bitmap b = UI.Snap(frame))
                {
                    Assert.True(UI.Is(Shadow, b.GetPixel(12, 1)));
                    Assert.True(UI.Is(Shadow, b.GetPixel(1, 12)));
                    Assert.True(UI.Is(Highlight, b.GetPixel(12, 23)));
                    Assert.True(UI.Is(Highlight, b.GetPixel(23, 12)));
                }
                // With a negative BevelSize nothing is drawn, so even the outermost pixels are the
                // back colour.
                frame.BevelSize = -1;
                using (Bitmap b = UI.Snap(frame))
                {
                    Assert.True(UI.Is(frame.BackColor, b.GetPixel(12, 0)));
                    Assert.True(UI.Is(frame.BackColor, b.GetPixel(24, 12)));
                }
            }
        }

        [Fact]
        public void BorderPanelDrawsTheChosenSidesAndFillsInsetTwo()
        {
            var panel = new BorderPanel { Size = new Size(40, 30), BackColor = Color.Yellow, BorderSide = Border3DSide.Top, Border3DStyle = Border3DStyle.Raised };
            using (var expected = new Bitmap(40, 30))
            {
                // The expected border is drawn by ControlPaint.DrawBorder3D with the same style
                // and side, so the panel's top two rows can be compared with it pixel for pixel.
                using (Graphics g = Graphics.FromImage(expected))
                    ControlPaint.DrawBorder3D(g, new Rectangle(0, 0, 40, 30), Border3DStyle.Raised, Border3DSide.Top);
                using (UI.Show(panel))
                using (Bitmap b = UI.Snap(panel))
                {
                    Assert.True(UI.Is(expected.GetPixel(20, 0), b.GetPixel(20, 0)));
                    Assert.True(UI.Is(expected.GetPixel(20, 1), b.GetPixel(20, 1)));
                    Assert.False(UI.Is(Color.Yellow, b.GetPixel(20, 0)));
                    // Only the Top side is chosen, so the left edge at (0,15) shows the fill. The
                    // fill also starts at row 2 and reaches (37,27), near the bottom-right corner.
                    Assert.True(UI.Is(Color.Yellow, b.GetPixel(0, 15)));
                    Assert.True(UI.Is(Color.Yellow, b.GetPixel(20, 2)));
                    Assert.True(UI.Is(Color.Yellow, b.GetPixel(37, 27)));
                }
            }
        }

        [Fact]
        public void SwatchesFrameBackColorInForeColorAndShowTransparentAsControl()
        {
            foreach (Control swatch in new Control[] { new Swatch { BorderWidth = 3 }, new NSwatch { BorderWidth = 3 } })
            {
                swatch.ForeColor = Color.Red;
                swatch.BackColor = Color.Blue;
                using (UI.Show(swatch))
                {
                    using (Bitmap b = UI.Snap(swatch))
                    {
                        // BorderWidth 3 paints offsets 0 to 2 on every side in ForeColor; offset 3
                        // is the BackColor interior.
                        foreach (int i in new[] { 0, 2 })
                        {
                            Assert.True(UI.Is(Color.Red, b.GetPixel(12, i)));
                            Assert.True(UI.Is(Color.Red, b.GetPixel(i, 12)));
                            Assert.True(UI.Is(Color.Red, b.GetPixel(12, 24 - i)));
                            Assert.True(UI.Is(Color.Red, b.GetPixel(24 - i, 12)));
                        }
                        Assert.True(UI.Is(Color.Blue, b.GetPixel(12, 3)));
                        Assert.True(UI.Is(Color.Blue, b.GetPixel(21, 12)));
                    }
                    // At width 40 the right border moves to column 39, so column 24 is now
                    // interior and blue.
                    using (Bitmap b = UI.Resized(swatch, new Size(40, 25)))
                        Assert.True(UI.Is(Color.Blue, b.GetPixel(24, 12)));
                    // A transparent BackColor is painted as SystemColors.Control.
                    swatch.BackColor = Color.Transparent;
                    using (Bitmap b = UI.Snap(swatch))
                        Assert.True(UI.Is(SystemColors.Control, b.GetPixel(12, 12)));
                }
            }
        }
    }
}
