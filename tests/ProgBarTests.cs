/*
 * Pixel tests for ProgBar. FillColumns counts the columns of row 3 painted in FillColor, which
 * gives the filled width. Text counts pixels that are neither fill nor back colour; with the
 * border off, only percent text can produce such pixels. The last test checks how the range
 * setters reject bad bounds and keep Position within the range.
 */
using System.Drawing;
using System.Linq;
using Xunit;

namespace GarroTix.Controls.Tests
{
    public class ProgBarTests
    {
        static int FillColumns(ProgBar bar)
        {
            using (Bitmap b = UI.Snap(bar))
            {
                int count = 0;
                for (int x = 0; x < b.Width; x++)
                    if (UI.Is(bar.FillColor, b.GetPixel(x, 3)))
                        count++;
                return count;
            }
        }

        [Fact]
        public void ShownBarFillsColumnsInProportionInsideTheBorder()
        {
            var bar = new ProgBar { ShowPercent = false };
            using (UI.Show(bar))
            {
                // The default bar is 100 wide with a border at columns 0 and 99, leaving 98 inner
                // columns; the default position fills 49, half of them.
                Assert.Equal(49, FillColumns(bar));
                bar.Position = 1;
                // Even position 1 fills one whole column, and position 100 fills all 98.
                Assert.Equal(1, FillColumns(bar));
                bar.Position = 100;
                Assert.Equal(98, FillColumns(bar));
                using (Bitmap b = UI.Snap(bar))
                {
                    Assert.True(UI.Is(bar.BorderColor, b.GetPixel(0, 3)));
                    Assert.True(UI.Is(bar.BorderColor, b.GetPixel(99, 3)));
                }
                using (Bitmap b = UI.Resized(bar, new Size(150, 25)))
                    Assert.True(UI.Is(bar.FillColor, b.GetPixel(99, 3)));
            }
        }

        [Fact]
        public void WithoutBorderTheFillSpansTheWidthAndPercentTextIsOptional()
        {
            var bar = new ProgBar { ShowPercent = false, ShowBorder = false };
            // Without a border the fill spans all 100 columns, so half is 50.
            Assert.Equal(50, FillColumns(bar));
            using (Bitmap b = UI.Snap(bar))
            {
                Assert.True(UI.Is(bar.FillColor, b.GetPixel(0, 0)));
                Assert.True(UI.Is(bar.BackColor, b.GetPixel(99, 24)));
                Assert.Equal(0, Text(bar, b));
            }
            bar.ShowPercent = true;
            using (Bitmap b = UI.Snap(bar))
                Assert.True(Text(bar, b) > 10);
        }

        static int Text(ProgBar bar, Bitmap b)
        {
            return UI.Pixels(b).Count(c => !UI.Is(bar.FillColor, c) && !UI.Is(bar.BackColor, c));
        }

        [Fact]
        public void RangeSettersKeepARangeAndPullPositionIn()
        {
            var bar = new ProgBar();
            // Max 0 is not above Min 0 and Min 100 is not below Max 100, so both writes leave the
            // range at 0 to 100.
            bar.MaxValue = 0;
            bar.MinValue = 100;
            Assert.Equal(100, bar.MaxValue);
            Assert.Equal(0, bar.MinValue);
            // Lowering Max below the current position pulls Position down to 40. Min 45 above Max
            // 40 is rejected.
            bar.MaxValue = 40;
            Assert.Equal(40, bar.Position);
            bar.MinValue = 45;
            Assert.Equal(0, bar.MinValue);
            bar.MinValue = 30;
            bar.MaxValue = 35;
            Assert.Equal(35, bar.Position);
            bar.MaxValue = 100;
            // Raising Min to 60 pulls Position up to 60. After the out-of-range writes 101 and 59,
            // Position is 60, and 80 inside the range is accepted.
            bar.MinValue = 60;
            Assert.Equal(60, bar.Position);
            bar.Position = 101;
            bar.Position = 59;
            Assert.Equal(60, bar.Position);
            bar.Position = 80;
            Assert.Equal(80, bar.Position);
        }
    }
}
