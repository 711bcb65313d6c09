/*
 * The same slider tests run against TSlide and VTSlide. The subclasses supply At, which maps an
 * along/across pair to x/y, and Hook, which records each OnPosition1 and OnPosition2 NewPos in
 * Moves1 and Moves2. Mouse input is sent by calling the protected mouse handlers through UI.Call.
 * Properties are reached through dynamic because T is only known to be a Control. Each test builds
 * its own slide, and the two lists belong to the test object.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace GarroTix.Controls.Tests
{
    /// <summary>
    /// The jobs of TSlide and VTSlide, which are the same slider on two axes. "Along" is the axis
    /// the thumbs move on, "across" the other one; with the default sizes there are 88 positions.
    /// </summary>
    public abstract class SlideTests<T> where T : Control, new()
    {
        protected readonly List<int> Moves1 = new List<int>(), Moves2 = new List<int>();

        protected abstract void Hook(T slide);

        protected abstract Point At(int along, int across);

        T Create()
        {
            var slide = new T();
            Hook(slide);
            return slide;
        }

        void Press(T slide, int along) { UI.Call(slide, "OnMouseDown", Mouse(along)); }
        void Move(T slide, int along) { UI.Call(slide, "OnMouseMove", Mouse(along)); }
        void Release(T slide, int along) { UI.Call(slide, "OnMouseUp", Mouse(along)); }

        /// <summary>The pointer over the centre of the thumb at this position.</summary>
        MouseEventArgs Mouse(int position)
        {
            // The thumb at position p is centred 6 pixels further along, and 10 across sits inside
            // its height.
            Point p = At(position + 6, 10);
            return UI.Mouse(p.X, p.Y);
        }

        [Fact]
        public void ShownSlideShowsRuleAndThumbOnScreenAndDraggingMovesIt()
        {
            T slide = Create();
            dynamic d = slide;
            d.LineColor = Color.Red;
            d.TF1Color = Color.Blue;
            using (UI.Show(slide))
            {
                using (Bitmap b = UI.Screen(slide))
                {
                    // At this size the rule runs along across offset 0, the first thumb covers
                    // along 6, across 15, and along 50, across 15 is empty background.
                    Point line = At(50, 0), thumb = At(6, 15), empty = At(50, 15);
                    Assert.True(UI.Is(Color.Red, b.GetPixel(line.X, line.Y)));
                    Assert.True(UI.Is(Color.Blue, b.GetPixel(thumb.X, thumb.Y)));
                    Assert.True(UI.Is(slide.BackColor, b.GetPixel(empty.X, empty.Y)));
                }
                // Lengthening the control extends the rule, so along 96 is painted too.
                using (Bitmap b = UI.Resized(slide, new Size(At(115, 20))))
                {
                    Point line = At(96, 0);
                    Assert.True(UI.Is(Color.Red, b.GetPixel(line.X, line.Y)));
                }
                // Pressing on the thumb at 0 reports nothing. Only the drag to 30 is reported, so
                // Moves1 holds just 30.
                Press(slide, 0);
                Move(slide, 30);
                Release(slide, 30);
                Assert.Equal(new[] { 30 }, Moves1);
                // A press and release at 10, off the thumb, jumps the first thumb there.
                Press(slide, 10);
                Release(slide, 10);
                Assert.Equal(10, (int)d.TPos1);
                Assert.Equal(10, Moves1[Moves1.Count - 1]);
                // UsePair is off, so the second thumb never reports.
                Assert.Empty(Moves2);
            }
        }

        [Fact]
        public void CodeSetPositionsAreClampedAndKeptApart()
        {
            dynamic d = Create();
            d.TPos1 = 20;
            d.NearRange = 5;
            d.NearStop = true;
            d.NearStop = false;
            Assert.Equal(20, (int)d.TPos1);
            Assert.Equal(0, (int)d.TPos2);
            // 200 is clamped to 87, the last of the 88 positions, and reported even with UsePair
            // off.
            d.TPos2 = 200;
            Assert.Equal(87, (int)d.TPos2);
            d.TPos1 = 30;
            d.TPos1 = -5;
            Assert.Equal(0, (int)d.TPos1);
            d.UsePair = true;
            d.NearStop = true;
            d.NearRange = 5;
            d.TPos2 = 40;
            // With NearStop on, the first thumb stops NearRange (5) short of the second at 40, so
            // 38 becomes 35.
            d.TPos1 = 38;
            Assert.Equal(35, (int)d.TPos1);
            // 37 would come within 5 of the first thumb at 35, so the write is dropped without a
            // report.
            d.TPos2 = 37;
            Assert.Equal(40, (int)d.TPos2);
            d.TPos1 = 0;
            d.TPos2 = 2;
            Assert.Equal(5, (int)d.TPos2);
            // Raising NearRange to 10 pushes the second thumb from 5 to 10 and reports it.
            d.NearRange = 10;
            Assert.Equal(10, (int)d.TPos2);
            // The lists hold a report for each accepted or clamped write. The rejected write to 37
            // is not in Moves2.
            Assert.Equal(new[] { 20, 30, 0, 35, 0, 0 }, Moves1);
            Assert.Equal(new[] { 87, 40, 5, 10 }, Moves2);

            // Pos1Allowed and Pos2Allowed test a position against the range and the spacing: with
            // the second thumb at 10 and NearRange 10, 0 is allowed and 1 is too close.
            Assert.True(d.Pos1Allowed(0));
            Assert.False(d.Pos1Allowed(1));
            Assert.False(d.Pos1Allowed(-1));
            Assert.True(d.Pos2Allowed(87));
            Assert.False(d.Pos2Allowed(88));
            Assert.False(d.Pos2Allowed(5));
            d.NearStop = false;
            Assert.True(d.Pos1Allowed(5));
        }

        [Fact]
        public void ScaledPositionsRoundTripAndClamp()
        {
            dynamic d = Create();
            // 43*255/87 is about 126.03, so 126. 126*87/255 is about 42.98, and the expected 43
            // shows the result is rounded, not truncated.
            Assert.Equal(126, (int)d.GetScaledPosition(43, 255));
            Assert.Equal(43, (int)d.GetUnscaledPosition(126, 255));
            // Inputs past the ends clamp: 100 gives 255, and 300 unscales to 87.
            Assert.Equal(255, (int)d.GetScaledPosition(100, 255));
            Assert.Equal(87, (int)d.GetUnscaledPosition(300, 255));
        }

        [Fact]
        public void PressOffTheThumbsJumpsTheNearerAndDragStopsShortOfTheOther()
        {
            T slide = Create();
            dynamic d = slide;
            d.UsePair = true;
            d.TPos2 = 80;
            d.NearStop = true;
            d.NearRange = 5;
            // The press at 30 is 30 from the first thumb and 50 from the second, so the first
            // jumps there. The drag then stops at 75, NearRange short of 80.
            Press(slide, 30);
            Move(slide, 50);
            Move(slide, 84);
            Release(slide, 84);
            Assert.Equal(new[] { 30, 50, 75 }, Moves1);
            Moves2.Clear();
            // 87 is 7 from the second thumb and 12 from the first at 75, so the second jumps.
            // Dragging back stops at 80, 5 above 75.
            Press(slide, 87);
            Assert.Equal(87, (int)d.TPos2);
            Move(slide, 20);
            Release(slide, 20);
            Assert.Equal(80, (int)d.TPos2);
            Assert.Equal(new[] { 87, 80 }, Moves2);
            Assert.Equal(75, (int)d.TPos1);
        }

        [Fact]
        public void DelayedChangeReportsAfterTheRestAndOnRelease()
        {
            T slide = Create();
            dynamic d = slide;
            // With TChange on, reports wait until the thumb has rested for TInterval (300 ms).
            // UI.Pump runs the message loop for the given milliseconds so the delay can run out.
            d.TChange = true;
            d.TInterval = 300;
            using (UI.Show(slide))
            {
                Press(slide, 0);
                UI.Pump(200);
                Move(slide, 10);
                UI.Pump(200);
                Move(slide, 20);
                // Moves 200 ms apart keep restarting the wait, so nothing is reported until the
                // thumb rests; then only the last position, 20, comes through.
                Assert.Empty(Moves1);
                UI.Pump(600);
                Assert.Equal(new[] { 20 }, Moves1);
                Move(slide, 40);
                // Release reports 40 at once, and the pump after it adds no second report.
                Release(slide, 40);
                Assert.Equal(new[] { 20, 40 }, Moves1);
                UI.Pump(600);
                Assert.Equal(new[] { 20, 40 }, Moves1);
                // A doubled press followed by one drag still yields a single report of 50.
                Press(slide, 40);
                Press(slide, 40);
                Move(slide, 50);
                Release(slide, 50);
                UI.Pump(600);
                Assert.Equal(new[] { 20, 40, 50 }, Moves1);
                d.TChange = false;
                // Turning TChange on after the press has begun leaves 60 already in the list right
                // after release, without pumping.
                Press(slide, 50);
                d.TChange = true;
                Move(slide, 60);
                Release(slide, 60);
                Assert.Equal(new[] { 20, 40, 50, 60 }, Moves1);
            }
        }

        [Fact]
        public void ThumbWidthPositionsAndLineHeightKeepTheirLimits()
        {
            dynamic d = Create();
            // After an oversized write and then an undersized one, the width reads 12. 33 is
            // accepted.
            d.ThumbWidth = 34;
            d.ThumbWidth = 4;
            Assert.Equal(12, (int)d.ThumbWidth);
            d.ThumbWidth = 33;
            Assert.Equal(33, (int)d.ThumbWidth);
            // 7 leaves Positions at 67; 150 is accepted.
            d.Positions = 7;
            Assert.Equal(67, (int)d.Positions);
            d.Positions = 150;
            Assert.Equal(150, (int)d.Positions);
            // After 11 and then -1, LineHeight reads 1, and 10 is accepted.
            d.LineHeight = 11;
            d.LineHeight = -1;
            Assert.Equal(1, (int)d.LineHeight);
            d.LineHeight = 10;
            Assert.Equal(10, (int)d.LineHeight);
        }
    }

    public class TSlideTests : SlideTests<TSlide>
    {
        protected override void Hook(TSlide slide)
        {
            slide.OnPosition1 += e => Moves1.Add(e.NewPos);
            slide.OnPosition2 += e => Moves2.Add(e.NewPos);
        }

        /// <summary>
        /// Horizontal: along is x.
        /// </summary>
        protected override Point At(int along, int across) { return new Point(along, across); }
    }

    public class VTSlideTests : SlideTests<VTSlide>
    {
        protected override void Hook(VTSlide slide)
        {
            slide.OnPosition1 += e => Moves1.Add(e.NewPos);
            slide.OnPosition2 += e => Moves2.Add(e.NewPos);
        }

        /// <summary>
        /// Vertical: along is y, so every point is transposed.
        /// </summary>
        protected override Point At(int along, int across) { return new Point(across, along); }
    }
}
