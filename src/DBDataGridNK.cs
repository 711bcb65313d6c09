/*
 * A DataGridView that sends keys outside grid navigation to a handler the caller supplies, and
 * starts drag-and-drop of rows or files. Both key overrides drop modifiers for their test. They
 * let the base grid handle arrows, Space and optionally the paging keys, and give every other key
 * to OnCustomKeyDown, whose out flag becomes the return value. A left press on a row records a
 * drag box and keeps the press. With AllowMultiRowDrag on, the grid gets that press only on
 * release, so an existing selection survives until a drag starts. Moving outside the box calls
 * DoDragDrop with files from FileDropEvent, the selected rows or the one row.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

namespace GarroTix.Controls
{
    public class DBDataGridNK : DataGridView
    {
        /// <summary>
        /// The out flag lets a handler decide whether the key counts as handled, and both key
        /// overrides return it.
        /// </summary>
        [Description("Custom keyboard event handler to override default DataGrid behavior.")]  // shows in props description
        public delegate void CustomDialogKeyDelegate(KeyEventArgs e, out bool processed);

        [Description("Called in place of default keyboard processing.")]
        public event CustomDialogKeyDelegate OnCustomKeyDown;

        /// <summary>
        /// Handlers fill items with file paths. It is called at most once per left press, and the
        /// array is reused for later drags in that press.
        /// </summary>
        [Description("Event to retrieve file drop items from this grid.")]  // shows in props description
        public delegate void FileDropDelegate(out string[] items);

        [Description("Called to retrieve file drop items from this grid.")]
        public event FileDropDelegate FileDropEvent;

        //=================================
        // AllowMultiRowDrag
        //=================================
        private bool allowMultiRowDrag; // preconstruct value

        /// <summary>
        /// When true, a left press on a row is held back from the grid until release, and a drag
        /// carries SelectedRows instead of a single row.
        /// </summary>
        [Category("Behavior"), DefaultValue(false), Description("Enable or disable multiplie row drag and drop.")]
        public bool AllowMultiRowDrag
        { 
            get { return allowMultiRowDrag; }
            set { allowMultiRowDrag = value; }
        }

        //=================================
        // PassNextPrior
        //=================================
        private bool passNextPrior;

        /// <summary>
        /// When true, Page Up and Page Down skip the grid and go to OnCustomKeyDown if a handler is
        /// attached.
        /// </summary>
        [Category("Behavior"), DefaultValue(false), Description("Enable or disable pass through of Page Up and Page Down.")]
        public bool PassNextPrior
        {
            get { return passNextPrior; }
            set { passNextPrior = value; }
        }
        //=================================

        //=================================
        // BlockLeftRight
        //=================================
        private bool blockLeftRight; // preconstruct value

        /// <summary>
        /// When true, Left and Right are not given to the grid but go to OnCustomKeyDown like any
        /// other unlisted key.
        /// </summary>
        [Category("Behavior"), DefaultValue(false), Description("Pass on Left and Right arrow keys to the parent form.")]
        public bool BlockLeftRight
        {
            get { return blockLeftRight; }
            set { blockLeftRight = value; }
        }
        //=================================

        public DBDataGridNK()
        {
            // Set default preconstruct values
            allowMultiRowDrag = true;

            fileDropStarted = false;
            blockLeftRight = false;

            this.DoubleBuffered = true;
            passNextPrior = false;
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Modifiers are dropped only for the test, so Shift+Down still matches Down, while
            // base gets the full keyData and can extend the selection.
            Keys k = keyData;
            if ((k & Keys.Alt) == Keys.Alt)
                k = k & ~Keys.Alt;
            if ((k & Keys.Shift) == Keys.Shift)
                k = k & ~Keys.Shift;
            if ((k & Keys.Control) == Keys.Control)
                k = k & ~Keys.Control;
                      
            // Example: with PassNextPrior false, Ctrl+PageDown gives k = Next and the grid pages.
            // With it true, the same key goes to the custom handler.
            if ((k == Keys.Left && ! blockLeftRight) ||
                    (k == Keys.Right && ! blockLeftRight) ||
                    k == Keys.Down || k == Keys.Up ||
                    (! passNextPrior && (k == Keys.Next || k == Keys.Prior)) ||
                    k == Keys.Space) // Must let grid handle space...
                return base.ProcessDialogKey(keyData);
            else
            {
                // With no handler attached every key falls back to the grid, so BlockLeftRight and
                // PassNextPrior only matter once OnCustomKeyDown is set.
                if (OnCustomKeyDown != null)
                {
                    KeyEventArgs e = new KeyEventArgs(keyData);
                    bool processed;
                    // If several handlers are attached, processed holds the value set by the last
                    // one called.
                    OnCustomKeyDown(e, out processed);
                    return processed;
                }
                else
                    return base.ProcessDialogKey(keyData);
            }

        }

        // This gets called when within a cell
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            // Same filter as ProcessDialogKey, but e is passed on as it is rather than rebuilt
            // from keyData.
            Keys k = e.KeyData;
            if ((k & Keys.Alt) == Keys.Alt)
                k = k & ~Keys.Alt;
            if ((k & Keys.Shift) == Keys.Shift)
                k = k & ~Keys.Shift;
            if ((k & Keys.Control) == Keys.Control)
                k = k & ~Keys.Control;

            if ((k == Keys.Left && !blockLeftRight) ||
                    (k == Keys.Right && !blockLeftRight) ||
                    k == Keys.Down || k == Keys.Up ||
                    (!passNextPrior && (k == Keys.Next || k == Keys.Prior)) ||
                    k == Keys.Space) // Must let grid handle space...
                return base.ProcessDataGridViewKey(e);
            else
            {
                if (OnCustomKeyDown != null)
                {
                    bool processed;
                    OnCustomKeyDown(e, out processed);
                    return processed;
                }
                else
                    return base.ProcessDataGridViewKey(e);
            }
            
        }

        /// <summary>
        /// Rectangle.Empty until the first left press on a row, which lets OnMouseMove ignore moves
        /// before any such press.
        /// </summary>
        Rectangle dragBoxFromMouseDown;
        int rowIndexFromMouseDown;
        /// <summary>
        /// Holds the withheld press so OnMouseUp can replay it. Null means the last left press did
        /// not land on a row.
        /// </summary>
        MouseEventArgs mouseDownHolder;
        /// <summary>
        /// Cached result of FileDropEvent, reused for each drag started during the same press.
        /// </summary>
        string[] files;
        bool fileDropStarted;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                fileDropStarted = false;
                // A press off the rows must not replay or drag an earlier row press.
                mouseDownHolder = null;
                
                // Get the index of the item the mouse is below.
                rowIndexFromMouseDown = this.HitTest(e.X, e.Y).RowIndex;

                // HitTest gives -1 for headers and empty space, so only a press on a row arms a
                // drag.
                if (rowIndexFromMouseDown != -1)
                {
                    // Remember the point where the mouse down occurred.
                    // The DragSize indicates the size that the mouse can move
                    // before a drag event should be started.
                    Size dragSize = SystemInformation.DragSize;

                    // Create a rectangle using the DragSize, with the mouse position being
                    // at the center of the rectangle.
                    dragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2),
                                                                    e.Y - (dragSize.Height / 2)), dragSize);

                    // Keeping the press lets OnMouseUp replay it. For a 4 by 4 DragSize and a
                    // press at (100, 50), the box covers x 98 to 101 and y 48 to 51, so a move to
                    // (102, 50) starts the drag.
                    mouseDownHolder = e;

                    // Skipping base.OnMouseDown stops the grid from reselecting on press, so a
                    // multi-row selection stays whole for the drag.
                    if (allowMultiRowDrag)
                        return;
                }
            }
            // Other buttons, presses off the rows, and every press when AllowMultiRowDrag is false
            // reach the grid at once.
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (mouseDownHolder != null)
            {
                // Replaying the saved press on release lets a click without a drag select as a
                // normal click would. With AllowMultiRowDrag false the grid already had the press,
                // so nothing is replayed.
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left && allowMultiRowDrag)
                            base.OnMouseDown(mouseDownHolder);
            }
            
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (mouseDownHolder != null)
            {
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    if (dragBoxFromMouseDown != Rectangle.Empty)
                    {
                        if (!dragBoxFromMouseDown.Contains(e.X, e.Y) && rowIndexFromMouseDown != -1)
                        {
                            DataGridViewRow dgvr = Rows[rowIndexFromMouseDown];
                            // The grid never saw the press, so selecting the row here makes sure
                            // it is in SelectedRows before the drag.
                            dgvr.Selected = true;

                            if (FileDropEvent != null)
                            {
                                // Guarded so FileDropEvent runs once per press.
                                if (!fileDropStarted)
                                {
                                    fileDropStarted = true;
                                    FileDropEvent(out files);
                                }

                                DataObject d = new DataObject(DataFormats.FileDrop, files);

                                // DoDragDrop returns only when the drag operation ends.
                                DoDragDrop(d, DragDropEffects.Copy);
                            }
                            else if(allowMultiRowDrag)
                                DoDragDrop(this.SelectedRows, DragDropEffects.Copy);
                            else
                                DoDragDrop(dgvr, DragDropEffects.Copy);
                        }
                    }
                }
            }

            // Base runs after any drag so the grid still gets every move.
            base.OnMouseMove(e);
        }
    }
}
