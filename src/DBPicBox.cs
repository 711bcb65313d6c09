/*
 * A PictureBox that turns on double buffering, which reduces redraw flicker, when constructed.
 */
using System.Windows.Forms;

namespace GarroTix.Controls
{
    public class DBPicBox : PictureBox
    {
        public DBPicBox()
        {
            this.DoubleBuffered = true;
        }
    }
}
