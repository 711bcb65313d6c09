/*
 * A TreeView that turns on double buffering, which reduces redraw flicker, when constructed.
 */
using System.Windows.Forms;

namespace GarroTix.Controls
{
    public class DBTreeView : TreeView
    {
        public DBTreeView()
        {
            this.DoubleBuffered = true;
        }
    }
}
