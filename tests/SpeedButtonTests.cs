/*
 * Pixel and input tests for SpeedButton. They cover the bevel colours, centring and scaling of the
 * image, greying when disabled, ImageList entries chosen by ButtonIndex with Caption as the
 * fallback, and the pressed, Down and Flat states. Keyed and Reddish are shared with
 * ImageSpotTests. The real click goes through xdotool, so that test needs a live display.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace GarroTix.Controls.Tests
{
    public class SpeedButtonTests
    {
        /// <summary>
        /// The four system colours the bevel uses, from lightest to darkest.
        /// </summary>
        static readonly Color LightLight = SystemColors.ControlLightLight, Light = SystemColors.ControlLight;
        static readonly Color Dark = SystemColors.ControlDark, DarkDark = SystemColors.ControlDarkDark;

        /// <summary>A red square whose top left pixel is Magenta, the default Transparent key.</summary>
        internal static Bitmap Keyed(int size)
        {
            var bitmap = new Bitmap(size, size);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(Color.Red);
            bitmap.SetPixel(0, 0, Color.Magenta);
            return bitmap;
        }

        internal static bool Reddish(Color c)
        {
            // A loose threshold, since scaled or blended pixels are not exactly Color.Red.
            return c.R > 200 && c.G < 80 && c.B < 80;
        }

        [Fact]
        public void ShownButtonPaintsImageInRaisedBevelAndClickRaisesClick()
        {
            var button = new SpeedButton { ScaleImages = false, Image = Keyed(8) };
            int clicks = 0;
            button.Click += (s, e) => clicks++;
            using (UI.Show(button))
            {
                using (Bitmap b = UI.Snap(button))
                {
                    // Unscaled, the 8 pixel image sits at offset 8, where its keyed corner shows
                    // the back colour. The raised bevel is ControlLightLight on the top row and
                    // ControlDarkDark on the bottom row.
                    Assert.True(UI.Is(button.BackColor, b.GetPixel(8, 8)));
                    Assert.True(Reddish(b.GetPixel(9, 9)));
                    Assert.True(UI.Is(LightLight, b.GetPixel(12, 0)));
                    Assert.True(UI.Is(DarkDark, b.GetPixel(12, 24)));
                }
                using (Bitmap b = UI.Resized(button, new Size(40, 25)))
                    Assert.True(UI.Is(button.BackColor, b.GetPixel(24, 12)));
                Point p = button.PointToScreen(new Point(12, 12));
                // A real left click at the centre must raise Click exactly once.
                UI.Xdotool($"mousemove {p.X} {p.Y} click 1");
                Assert.Equal(1, clicks);
            }
        }

        [Fact]
        public void ImageIsEnlargedOnlyIntoALargerAreaAndGreyedWhenDisabled()
        {
            var button = new SpeedButton { Image = Keyed(8) };
            // With scaling on, the 8 pixel image is enlarged, so red reaches x=4.
            using (Bitmap b = UI.Snap(button))
                Assert.True(Reddish(b.GetPixel(4, 12)));
            button.ShowDisabled = true;
            // ShowDisabled greys the image, so the centre is no longer reddish.
            using (Bitmap b = UI.Snap(button))
                Assert.False(Reddish(b.GetPixel(12, 12)));
            button.ShowDisabled = false;
            button.Image = Keyed(20);
            using (Bitmap b = UI.Snap(button))
            {
                // The 20 pixel image reaches column 2, right inside the bevel, while column 1 is
                // still the ControlLight bevel line.
                Assert.True(Reddish(b.GetPixel(2, 12)));
                Assert.True(UI.Is(Light, b.GetPixel(1, 12)));
            }
            button.Enabled = false;
            using (Bitmap b = UI.Snap(button))
                Assert.False(Reddish(b.GetPixel(12, 12)));
        }

        [Fact]
        public void ListEntryAtButtonIndexElseCaption()
        {
            var list = new ImageList { ImageSize = new Size(16, 16) };
            list.Images.Add(Keyed(16));
            // ButtonsNormal entry 0 is drawn at offset 4, with its Magenta corner left in place.
            var button = new SpeedButton { ButtonsNormal = list, ButtonIndex = 0, Caption = "WWW", ForeColor = Color.Blue };
            using (Bitmap b = UI.Snap(button))
            {
                Assert.True(Reddish(b.GetPixel(12, 12)));
                Assert.True(UI.Is(Color.Magenta, b.GetPixel(4, 4)));
            }
            // Index 1 is past the list's single entry, so the centre shows the back colour.
            button.ButtonIndex = 1;
            using (Bitmap b = UI.Snap(button))
                Assert.True(UI.Is(button.BackColor, b.GetPixel(12, 12)));
            // When disabled with no ButtonsDisabled list, nothing is drawn at index 0.
            button.Enabled = false;
            button.ButtonIndex = 0;
            using (Bitmap b = UI.Snap(button))
                Assert.True(UI.Is(button.BackColor, b.GetPixel(12, 12)));
            // With ButtonsDisabled set, the disabled button draws its entry in neither the back
            // colour nor red.
            button.ButtonsDisabled = list;
            using (Bitmap b = UI.Snap(button))
            {
                Color c = b.GetPixel(12, 12);
                Assert.False(UI.Is(button.BackColor, c) || Reddish(c));
            }
            button.Enabled = true;
            using (Bitmap b = UI.Snap(button))
                Assert.True(Reddish(b.GetPixel(12, 12)));
            // ButtonIndex -1 falls back to Caption, drawn in ForeColor blue.
            button.ButtonIndex = -1;
            using (Bitmap b = UI.Snap(button))
                Assert.Contains(UI.Pixels(b), c => UI.Is(Color.Blue, c));
        }

        [Fact]
        public void PressOrDownSwapsTheBevelAndFlatDrawsOnePixel()
        {
            var button = new SpeedButton();
            // While pressed, the bevel is sunken: DarkDark then Dark from the top, LightLight then
            // Light from the bottom.
            UI.Call(button, "OnMouseDown", UI.Mouse(5, 5));
            using (Bitmap b = UI.Snap(button))
            {
                Assert.True(UI.Is(DarkDark, b.GetPixel(12, 0)));
                Assert.True(UI.Is(Dark, b.GetPixel(12, 1)));
                Assert.True(UI.Is(LightLight, b.GetPixel(12, 24)));
                Assert.True(UI.Is(Light, b.GetPixel(12, 23)));
            }
            // Release restores the raised bevel.
            UI.Call(button, "OnMouseUp", UI.Mouse(5, 5));
            using (Bitmap b = UI.Snap(button))
            {
                Assert.True(UI.Is(Light, b.GetPixel(12, 1)));
                Assert.True(UI.Is(Dark, b.GetPixel(12, 23)));
            }
            // Down keeps it sunken. Flat draws only the outer line, so row 1 is the back colour.
            button.Down = true;
            button.Flat = true;
            using (Bitmap b = UI.Snap(button))
            {
                Assert.True(UI.Is(DarkDark, b.GetPixel(12, 0)));
                Assert.True(UI.Is(button.BackColor, b.GetPixel(12, 1)));
                Assert.True(UI.Is(LightLight, b.GetPixel(12, 24)));
            }
        }
    }
}
