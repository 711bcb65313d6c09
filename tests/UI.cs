/*
 * Provides test helpers that open a form at the screen origin, pump the message loop for set
 * times, capture controls by their own drawing or by copying real screen pixels, and reach
 * non-public members through reflection. Show, Resized and Xdotool end in pumping, so painting and
 * input finish before the caller reads anything. Screen reads depend on nothing covering the form,
 * which sits at the same spot for every test, so test parallelization is turned off for the whole
 * assembly.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarroTix.Controls.Tests
{
    /// <summary>
    /// Shows controls on a Form at the screen's top left, reads their pixels and reaches the
    /// protected overrides that the controls' jobs run through.
    /// </summary>
    static class UI
    {
        public static Form Show(params Control[] controls)
        {
            // A Manual start position makes the form honour Location (0, 0); disposing the
            // returned form in a using block also disposes the added controls.
            var form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), ClientSize = new Size(400, 300) };
            form.Controls.AddRange(controls);
            form.Show();
            Pump(200);
            return form;
        }

        public static void Pump(int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            // The do-while runs DoEvents at least once, even for 0 ms; each pass sleeps 10 ms, so
            // Pump(100) makes about ten passes and may run a little past 100 ms.
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            } while (watch.ElapsedMilliseconds < milliseconds);
        }

        public static Bitmap Snap(Control control)
        {
            var bitmap = new Bitmap(control.Width, control.Height);
            // DrawToBitmap renders through the control's own painting, unlike Screen, which copies
            // what the display shows.
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
            return bitmap;
        }

        public static Bitmap Screen(Control control)
        {
            // Refresh repaints at once, so passing the current size to Resized changes nothing and
            // only adds its pumps and the screen copy.
            control.Refresh();
            return Resized(control, control.Size);
        }

        /// <summary>Resizes a shown control and reads the screen with no repaint beyond the resize's own.</summary>
        public static Bitmap Resized(Control control, Size size)
        {
            // The pumps around the size change let pending paints finish first and the resize's
            // own repaint finish before the copy.
            Pump(100);
            control.Size = size;
            Pump(100);
            var bitmap = new Bitmap(control.Width, control.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, control.Size);
            return bitmap;
        }

        public static System.Collections.Generic.IEnumerable<Color> Pixels(Bitmap b)
        {
            // Yields lazily, column by column, so Assert.Contains can stop at the first match.
            for (int x = 0; x < b.Width; x++)
                for (int y = 0; y < b.Height; y++)
                    yield return b.GetPixel(x, y);
        }

        public static bool Is(Color expected, Color actual)
        {
            // ARGB values are compared because Color equality also compares names, so Color.Blue
            // would not equal a read pixel of the same value.
            return expected.ToArgb() == actual.ToArgb();
        }

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                // A missing name makes GetMethod return null and fails with
                // NullReferenceException; an overloaded name throws AmbiguousMatchException.
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Unwrapping lets callers assert on the exception that the invoked method itself
                // threw.
                throw e.InnerException;
            }
        }

        public static object Get(object target, string property)
        {
            // Protected properties such as CreateParams and DoubleBuffered are read this way.
            return target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static MouseEventArgs Mouse(int x, int y)
        {
            // Builds a single left click with no wheel delta at the given point.
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        /// <summary>Drives the real X pointer with xdotool while this thread pumps messages.</summary>
        public static void Xdotool(string args)
        {
            using (var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
            {
                // Pumping while waiting lets the forms handle the pointer events that xdotool
                // produces.
                while (!p.HasExited)
                    Pump(20);
                // A non-zero exit fails the test, and the final pump lets the resulting messages
                // be handled.
                Assert.Equal(0, p.ExitCode);
            }
            Pump(200);
        }
    }
}
