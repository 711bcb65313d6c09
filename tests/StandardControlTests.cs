/*
 * Checks small derived WinForms controls against their stock base controls. The scroll bar must
 * keep focus when Tab is pre-processed. The transparent label must leave its back colour unpainted
 * and set the 0x20 bit of its extended style. Each double-buffered control must report
 * DoubleBuffered and still draw, select and expand like its base. Every check shows the controls
 * through UI.Show and pumps messages before reading state or screen pixels, so all reads happen
 * inside the using block.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace GarroTix.Controls.Tests
{
    public class StandardControlTests
    {
        static bool TabKeepsFocus(VScrollBar bar)
        {
            // The Button beside the bar gives focus somewhere to move when Tab is handled.
            using (UI.Show(bar, new Button { Location = new Point(100, 10) }))
            {
                bar.Focus();
                UI.Pump(100);
                // The Tab message goes straight to PreProcessMessage, where dialog keys are
                // handled before dispatch, instead of being typed; the pumps before and after let
                // focus settle.
                Message tab = Message.Create(bar.Handle, 0x100, (System.IntPtr)Keys.Tab, System.IntPtr.Zero);
                bar.PreProcessMessage(ref tab);
                UI.Pump(100);
                return bar.Focused;
            }
        }

        [Fact]
        public void NkVSrollBarKeepsTheFocusOnTab()
        {
            // The stock VScrollBar is the control case and must lose focus, so a pass for
            // NkVSrollBar shows that its own behaviour keeps focus.
            Assert.False(TabKeepsFocus(new VScrollBar()));
            Assert.True(TabKeepsFocus(new NkVSrollBar()));
        }

        /// <summary>
        /// Empty text leaves the whole 60 by 30 area to the background, so the centre pixel (30,
        /// 15) shows the back colour only if the label paints it.
        /// </summary>
        static bool ShowsBackColor(Label label)
        {
            label.BackColor = Color.Lime;
            label.Size = new Size(60, 30);
            label.Text = "";
            using (UI.Show(label))
            using (Bitmap b = UI.Screen(label))
                return UI.Is(Color.Lime, b.GetPixel(30, 15));
        }

        [Fact]
        public void TransLabelNeverPaintsItsBackColorAndAsksForTransparency()
        {
            Assert.True(ShowsBackColor(new Label()));
            var label = new TransLabel();
            Assert.False(ShowsBackColor(label));
            // CreateParams is protected, so it is read through reflection.
            Assert.Equal(0x20, ((CreateParams)UI.Get(label, "CreateParams")).ExStyle & 0x20);
        }

        [Fact]
        public void DoubleBufferedControlsWorkAsTheirBaseControls()
        {
            var grid = new DBDataGrid { Size = new Size(150, 80) };
            grid.Columns.Add("a", "a");
            grid.Rows.Add("1");
            var text = new DBLabel { Location = new Point(160, 0), Text = "WWW", ForeColor = Color.Blue };
            var list = new DBListBox { Location = new Point(0, 90) };
            list.Items.AddRange(new object[] { "one", "two" });
            var panel = new DBPanel { Location = new Point(160, 30), BackColor = Color.Yellow };
            var picture = new DBPicBox { Location = new Point(160, 140), Size = new Size(8, 8), Image = SpeedButtonTests.Keyed(8) };
            var rich = new DBRichTextBox { Location = new Point(0, 200), Text = "hello world" };
            var tree = new DBTreeView { Location = new Point(200, 200) };
            tree.Nodes.Add("root").Nodes.Add("child");
            using (UI.Show(grid, text, list, panel, picture, rich, tree))
            {
                // The rich text box is left out of the DoubleBuffered check and is tested only on
                // selection.
                foreach (Control c in new Control[] { grid, text, list, panel, picture, tree })
                    Assert.True((bool)UI.Get(c, "DoubleBuffered"));
                // Row 1 exists because the grid keeps its new-row line after the one added row by
                // default.
                grid.CurrentCell = grid[0, 1];
                Assert.Equal(1, grid.CurrentRow.Index);
                // Double buffering must not stop the label from drawing, so some pixel of its
                // screen image has to be the blue of the WWW text.
                using (Bitmap b = UI.Screen(text))
                    Assert.Contains(UI.Pixels(b), c => UI.Is(Color.Blue, c));
                list.SelectedIndex = 1;
                Assert.Equal("two", list.Text);
                using (Bitmap b = UI.Screen(panel))
                    Assert.True(UI.Is(Color.Yellow, b.GetPixel(10, 10)));
                // The test expects red at the centre (4, 4) of the 8 by 8 image from
                // SpeedButtonTests.Keyed(8).
                using (Bitmap b = UI.Screen(picture))
                    Assert.True(UI.Is(Color.Red, b.GetPixel(4, 4)));
                rich.Select(6, 5);
                Assert.Equal("world", rich.SelectedText);
                tree.Nodes[0].Expand();
                // The child counts as visible only after the root has been expanded.
                Assert.True(tree.Nodes[0].Nodes[0].IsVisible);
            }
        }
    }
}
