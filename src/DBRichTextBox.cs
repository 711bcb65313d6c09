/*
 * A RichTextBox that turns on double buffering, which reduces redraw flicker, when constructed.
 */
using System.Windows.Forms;

namespace GarroTix.Controls
{
    public class DBRichTextBox : RichTextBox
    {
        public DBRichTextBox()
        {
            this.DoubleBuffered = true;
        }
    }
}
