/*
 * A DataGridView that turns on double buffering, which reduces redraw flicker, when constructed.
 */
using System.Windows.Forms;

namespace GarroTix.Controls
{
    public class DBDataGrid : DataGridView
    {
        public DBDataGrid()
        {
            this.DoubleBuffered = true;
        }
    }
}
