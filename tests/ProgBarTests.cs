using System.Drawing;
using System.Windows.Forms;
using GarroTix.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarroTix.Controls.Tests
{
    public class ProgBarTests
    {
        [Fact]
        public void PaintsFillOnShownForm()
        {
            using (var form = new Form())
            {
                var bar = new ProgBar { Position = 50, ShowPercent = false };
                form.Controls.Add(bar);
                form.Show();
                Application.DoEvents();
                using (var bmp = new Bitmap(bar.Width, bar.Height))
                {
                    bar.DrawToBitmap(bmp, new Rectangle(0, 0, bar.Width, bar.Height));
                    Assert.Equal(Color.FromArgb(192, 192, 192).ToArgb(), bmp.GetPixel(10, 5).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(90, 5).ToArgb());
                }
            }
        }
    }
}
