/*
 * Tests for the grid's key routing and row dragging. Keys reach the grid through its protected
 * ProcessDialogKey and ProcessDataGridViewKey, which UI.Call invokes by name. Handler records each
 * key passed to OnCustomKeyDown and reports the current value of answer as processed. The tests
 * then check which keys reach the handler and which the grid acts on itself. Dragging is driven
 * with the real pointer through xdotool, so those tests need a live display.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace GarroTix.Controls.Tests
{
    public class DBDataGridNKTests
    {
        /// <summary>
        /// Keys that reached OnCustomKeyDown, in arrival order.
        /// </summary>
        readonly List<Keys> handled = new List<Keys>();
        /// <summary>
        /// The processed value Handler hands back; a test can change it partway through to see what
        /// the grid returns.
        /// </summary>
        bool answer = true;

        DBDataGridNK Grid()
        {
            var grid = new DBDataGridNK { Location = new Point(10, 10), Size = new Size(200, 100) };
            grid.Columns.Add("a", "a");
            grid.Columns.Add("b", "b");
            grid.Rows.Add("1", "x");
            grid.Rows.Add("2", "y");
            return grid;
        }

        void Handler(KeyEventArgs e, out bool processed)
        {
            handled.Add(e.KeyData);
            processed = answer;
        }

        static bool DialogKey(DBDataGridNK grid, Keys key)
        {
            // UI.Call returns object, so the bool from ProcessDialogKey is unboxed here.
            return (bool)UI.Call(grid, "ProcessDialogKey", key);
        }

        static bool CellKey(DBDataGridNK grid, Keys key)
        {
            return (bool)UI.Call(grid, "ProcessDataGridViewKey", new KeyEventArgs(key));
        }

        [Fact]
        public void NavigationKeysStayWithTheGridAndOthersGoToTheHandler()
        {
            DBDataGridNK grid = Grid();
            grid.OnCustomKeyDown += Handler;
            using (UI.Show(grid))
            {
                // Arrows, paging and Space with no modifier stay with the grid, so none of them
                // should reach the handler.
                foreach (Keys key in new[] { Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.PageUp, Keys.PageDown, Keys.Space })
                    DialogKey(grid, key);
                Assert.Empty(handled);
                Assert.True(DialogKey(grid, Keys.F5));
                answer = false;
                // When the handler reports false, ProcessDialogKey returns false and the grid does
                // not move to the next column either; the current cell stays in column 0.
                Assert.False(DialogKey(grid, Keys.Tab));
                Assert.Equal(0, grid.CurrentCell.ColumnIndex);
                Assert.Equal(new[] { Keys.F5, Keys.Tab }, handled.ToArray());
            }
        }

        [Fact]
        public void FlagsModifiersAndMissingHandlerDecideWhereKeysGo()
        {
            DBDataGridNK grid = Grid();
            grid.OnCustomKeyDown += Handler;
            using (UI.Show(grid))
            {
                // A modifier with a navigation key, such as Shift+Down or Ctrl+Alt+Left, is still
                // kept from the handler.
                DialogKey(grid, Keys.Shift | Keys.Down);
                CellKey(grid, Keys.Control | Keys.Alt | Keys.Left);
                Assert.Empty(handled);
                // BlockLeftRight sends Left and Right, even with Shift, to the handler.
                // PassNextPrior does the same for PageUp and PageDown.
                grid.BlockLeftRight = true;
                grid.PassNextPrior = true;
                DialogKey(grid, Keys.Left);
                CellKey(grid, Keys.Shift | Keys.Right);
                DialogKey(grid, Keys.PageDown);
                CellKey(grid, Keys.PageUp);
                // Ctrl+F2 goes to the handler, which returns true, so the grid does not enter edit
                // mode.
                Assert.True(CellKey(grid, Keys.Control | Keys.F2));
                Assert.Equal(new[] { Keys.Left, Keys.Shift | Keys.Right, Keys.PageDown, Keys.PageUp, Keys.Control | Keys.F2 }, handled.ToArray());
                Assert.False(grid.IsCurrentCellInEditMode);

                grid.CurrentCell = grid[0, 0];
                // Plain Down through the cell-key path moves to row 1 and adds nothing to handled,
                // which the final count of 5 confirms.
                CellKey(grid, Keys.Down);
                Assert.Equal(1, grid.CurrentCell.RowIndex);
                // With no handler attached, Tab and F2 get the grid's normal behaviour: move one
                // column right, then start editing.
                grid.OnCustomKeyDown -= Handler;
                grid.CurrentCell = grid[0, 0];
                DialogKey(grid, Keys.Tab);
                Assert.Equal(1, grid.CurrentCell.ColumnIndex);
                CellKey(grid, Keys.F2);
                Assert.True(grid.IsCurrentCellInEditMode);
                Assert.Equal(5, handled.Count);
            }
        }

        /// <summary>
        /// Drags row 0 onto a Label with AllowDrop with the real pointer, as many times as asked,
        /// and returns the last drop.
        /// </summary>
        static IDataObject DragFirstRow(DBDataGridNK grid, int alsoSelected = -1, int drags = 1)
        {
            // Stays null if no drop happens, so the caller's GetData would then throw.
            IDataObject dropped = null;
            var label = new Label { Location = new Point(250, 10), Size = new Size(100, 100), AllowDrop = true };
            // Setting Copy in DragEnter is what lets the label accept the drop.
            label.DragEnter += (s, e) => e.Effect = DragDropEffects.Copy;
            label.DragDrop += (s, e) => dropped = e.Data;
            using (UI.Show(grid, label))
            {
                if (alsoSelected >= 0)
                    grid.Rows[alsoSelected].Selected = true;
                Rectangle cell = grid.GetCellDisplayRectangle(0, 0, false);
                Point from = grid.PointToScreen(new Point(cell.X + 5, cell.Y + 5));
                Point to = label.PointToScreen(new Point(50, 50));
                for (int i = 0; i < drags; i++)
                    UI.Xdotool($"mousemove {from.X} {from.Y} mousedown 1 mousemove {from.X + 10} {from.Y + 10} sleep 0.3 " +
                        $"mousemove {to.X} {to.Y} sleep 0.3 mousemove {to.X + 2} {to.Y + 2} sleep 0.3 mouseup 1");
            }
            return dropped;
        }

        [Fact]
        public void DraggingRowsOrFilesDropsThemOnAnotherControl()
        {
            DBDataGridNK grid = Grid();
            // Row 1 is selected in addition to the dragged row 0, so with the default multi-row
            // drag the data holds both rows.
            var rows = (DataGridViewSelectedRowCollection)DragFirstRow(grid, 1).GetData(typeof(DataGridViewSelectedRowCollection));
            Assert.Equal(2, rows.Count);

            grid = Grid();
            grid.AllowMultiRowDrag = false;
            var row = (DataGridViewRow)DragFirstRow(grid).GetData(typeof(DataGridViewRow));
            Assert.Equal("1", row.Cells[0].Value);

            grid = Grid();
            int asked = 0;
            // The handler runs once per drag, so on the second drag asked is 2 and the dropped
            // list ends with "/tmp/2.txt"; the two asserts below check both.
            grid.FileDropEvent += (out string[] items) => { asked++; items = new[] { "/tmp/a.txt", "/tmp/" + asked + ".txt" }; };
            Assert.Equal(new[] { "/tmp/a.txt", "/tmp/2.txt" }, (string[])DragFirstRow(grid, -1, 2).GetData(DataFormats.FileDrop));
            Assert.Equal(2, asked);

            grid = Grid();
            grid.Height = 150;
            using (UI.Show(grid))
            {
                Rectangle cell = grid.GetCellDisplayRectangle(0, 1, false);
                // A press and release on row 1's cell, with no movement, just selects that row.
                UI.Call(grid, "OnMouseDown", UI.Mouse(cell.X + 5, cell.Y + 5));
                UI.Call(grid, "OnMouseUp", UI.Mouse(cell.X + 5, cell.Y + 5));
                Assert.Equal(1, grid.CurrentCell.RowIndex);
                grid.CurrentCell = grid[0, 0];
                // At y=110 in a 150-high grid the point is below both rows, and the current cell
                // stays on row 0.
                UI.Call(grid, "OnMouseDown", UI.Mouse(100, 110));
                UI.Call(grid, "OnMouseUp", UI.Mouse(100, 110));
                Assert.Equal(0, grid.CurrentCell.RowIndex);
            }
        }
    }
}
