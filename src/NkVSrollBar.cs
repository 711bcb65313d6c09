/*
 * A vertical scroll bar that reports every dialog key as already handled.
 */
using System.Windows.Forms;
namespace GarroTix.Controls {

  public class NkVSrollBar : System.Windows.Forms.VScrollBar {

    public NkVSrollBar() {
      this.DoubleBuffered = true;
    }
    protected override bool ProcessDialogKey(Keys keyData) {
      return true;
    }
  }
}
