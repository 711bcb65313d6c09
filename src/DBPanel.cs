/*
 * A Panel that turns on double buffering, which reduces redraw flicker, when constructed.
 */
using System.Windows.Forms;

namespace GarroTix.Controls
{
    public class DBPanel : Panel
    {
        public DBPanel()
        {
            this.DoubleBuffered = true;
        }
    }
}
