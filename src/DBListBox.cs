/*
 * A ListBox that turns on double buffering, which reduces redraw flicker, when constructed.
 */
using System.Windows.Forms;

namespace GarroTix.Controls
{
    public class DBListBox : ListBox
    {
        public DBListBox()
        {
            this.DoubleBuffered = true;
        }
    }
}
