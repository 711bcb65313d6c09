/*
 * Builds a demo window holding one of each control from GarroTix.Controls, then runs it. Most
 * controls are only placed and configured. Three are wired together: the horizontal slider's first
 * thumb drives the progress bar, one small bitmap is shared by the button, the image spot and the
 * picture box, and clicking the speed button flips its Down state. Nothing is visible until every
 * control is added to the form and Application.Run starts the message loop.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GarroTix.Controls;

namespace GarroTix.Controls.Example
{
    static class Program
    {
        /// <summary>
        /// Windows Forms expects the UI thread to be single-threaded apartment, which drag and drop
        /// and the clipboard need.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            var form = new Form { Text = "GarroTix.Controls", ClientSize = new Size(560, 420) };

            // UsePair turns on the second thumb, which starts at position 150.
            var slide = new TSlide { Location = new Point(10, 10), Positions = 200, UsePair = true, TPos2 = 150, MTick = true };
            var bar = new ProgBar { Location = new Point(10, 40), Width = 212, Position = 0 };
            // Each time the first thumb moves, its new position is rescaled through
            // GetScaledPosition to a range whose top is 100, and the bar shows that value.
            slide.OnPosition1 += e => bar.Position = slide.GetScaledPosition(e.NewPos, 100);
            var vslide = new VTSlide { Location = new Point(240, 10), ETick = true };

            // The bitmap is cleared to Magenta, the controls' default transparent key, so only the
            // blue circle should show when the image is drawn.
            var bitmap = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Magenta);
                g.FillEllipse(Brushes.SteelBlue, 2, 2, 12, 12);
            }
            var button = new SpeedButton { Location = new Point(10, 75), Image = bitmap };
            // Flipping Down on every click makes the button latch: one click leaves it drawn
            // pressed, the next releases it.
            button.Click += (s, e) => button.Down = !button.Down;
            var spot = new ImageSpot { Location = new Point(45, 75), Image = bitmap };

            var swatch = new Swatch { Location = new Point(80, 75), BackColor = Color.Orange, BorderWidth = 2 };
            var nswatch = new NSwatch { Location = new Point(115, 75), BackColor = Color.SeaGreen };
            var bevel = new BevelFrame { Location = new Point(150, 75), Size = new Size(60, 25), BevelSize = 2, Sunken = false };
            var border = new BorderPanel { Location = new Point(10, 110), Size = new Size(200, 40), Border3DStyle = Border3DStyle.Raised };
            // The label's location is relative to the border panel, not to the form.
            border.Controls.Add(new TransLabel { Location = new Point(8, 12), Text = "TransLabel", AutoSize = true });
            var scroll = new NkVSrollBar { Location = new Point(275, 10), Height = 100 };

            // With AllowMultiRowDrag off, a drag carries a single DataGridViewRow instead of the
            // selected-row collection.
            var grid = new DBDataGridNK { Location = new Point(10, 160), Size = new Size(200, 120), AllowMultiRowDrag = false };
            grid.Columns.Add("name", "DBDataGridNK");
            grid.Rows.Add("first");
            grid.Rows.Add("second");
            var plainGrid = new DBDataGrid { Location = new Point(220, 160), Size = new Size(150, 120) };
            plainGrid.Columns.Add("name", "DBDataGrid");
            var label = new DBLabel { Location = new Point(300, 10), Text = "DBLabel", AutoSize = true };
            var list = new DBListBox { Location = new Point(300, 35), Size = new Size(120, 60) };
            list.Items.AddRange(new object[] { "DBListBox", "two" });
            var panel = new DBPanel { Location = new Point(430, 10), Size = new Size(110, 40), BackColor = Color.LightYellow };
            var picture = new DBPicBox { Location = new Point(430, 60), Size = new Size(16, 16), Image = bitmap };
            var rich = new DBRichTextBox { Location = new Point(380, 160), Size = new Size(160, 60), Text = "DBRichTextBox" };
            var tree = new DBTreeView { Location = new Point(380, 230), Size = new Size(160, 80) };
            tree.Nodes.Add("DBTreeView").Nodes.Add("child");

            form.Controls.AddRange(new Control[] { slide, bar, vslide, button, spot, swatch, nswatch, bevel, border,
                scroll, grid, plainGrid, label, list, panel, picture, rich, tree });
            Application.Run(form);
        }
    }
}
