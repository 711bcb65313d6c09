/*
 * A Label that turns on double buffering, which reduces redraw flicker, when constructed.
 */
using System.Windows.Forms;

namespace GarroTix.Controls
{
    public class DBLabel : Label
    {
        public DBLabel()
        {
            this.DoubleBuffered = true;
        }
    }
}
