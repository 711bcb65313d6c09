/*
 * Pixel tests for ImageSpot, using the red keyed bitmaps from SpeedButtonTests. They check
 * centring of an unscaled image, that scaling only enlarges, and that Image takes priority over
 * the ImageList entry at ImageIndex.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace GarroTix.Controls.Tests
{
    public class ImageSpotTests
    {
        [Fact]
        public void ShownSpotPaintsImageKeyedAndCentred()
        {
            var spot = new ImageSpot { ScaleImages = false, Image = SpeedButtonTests.Keyed(8) };
            using (UI.Show(spot))
            {
                using (Bitmap b = UI.Snap(spot))
                {
                    // An 8 pixel image in a 25 pixel control sits at offset (25-8)/2 = 8. Its
                    // keyed Magenta corner at (8,8) shows the back colour, red starts at (9,8),
                    // and it ends at 15.
                    Assert.True(UI.Is(spot.BackColor, b.GetPixel(8, 8)));
                    Assert.True(SpeedButtonTests.Reddish(b.GetPixel(9, 8)));
                    Assert.True(SpeedButtonTests.Reddish(b.GetPixel(15, 15)));
                    Assert.True(UI.Is(spot.BackColor, b.GetPixel(16, 15)));
                }
                // At width 40 the x offset becomes 16, so (9,8) is outside the image.
                using (Bitmap b = UI.Resized(spot, new Size(40, 25)))
                    Assert.True(UI.Is(spot.BackColor, b.GetPixel(9, 8)));
            }
        }

        [Fact]
        public void ScalesOnlyUpAndFallsBackToTheListEntry()
        {
            // With scaling on, the 8 pixel image is enlarged, so red reaches (21,12).
            var spot = new ImageSpot { Image = SpeedButtonTests.Keyed(8) };
            using (Bitmap b = UI.Snap(spot))
                Assert.True(SpeedButtonTests.Reddish(b.GetPixel(21, 12)));
            Bitmap large = SpeedButtonTests.Keyed(30);
            // A 30 pixel image is not shrunk; centring gives an offset of (25-30)/2 = -2, so the
            // blue source pixel at (2,2) lands at (0,0).
            large.SetPixel(2, 2, Color.Blue);
            spot.Image = large;
            using (Bitmap b = UI.Snap(spot))
                Assert.True(UI.Is(Color.Blue, b.GetPixel(0, 0)));

            var list = new ImageList { ImageSize = new Size(16, 16) };
            list.Images.Add(SpeedButtonTests.Keyed(16));
            spot.Images = list;
            // While Image is set it wins over the list entry, and the blue pixel stays.
            spot.ImageIndex = 0;
            using (Bitmap b = UI.Snap(spot))
                Assert.True(UI.Is(Color.Blue, b.GetPixel(0, 0)));
            spot.Image = null;
            using (Bitmap b = UI.Snap(spot))
            {
                // With Image cleared, list entry 0 is drawn at offset (25-16)/2 = 4. Its Magenta
                // corner at (4,4) is not keyed out.
                Assert.True(UI.Is(Color.Magenta, b.GetPixel(4, 4)));
                Assert.True(SpeedButtonTests.Reddish(b.GetPixel(12, 12)));
            }
            // Index 1 is past the list's single entry, so nothing is drawn.
            spot.ImageIndex = 1;
            using (Bitmap b = UI.Snap(spot))
                Assert.True(UI.Is(spot.BackColor, b.GetPixel(12, 12)));
        }
    }
}
