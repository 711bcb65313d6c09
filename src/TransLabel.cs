/*
 * A label that skips painting its background and has Windows paint the siblings beneath it first.
 */
using System.Windows.Forms;
namespace GarroTix.Controls {
public class TransLabel : Label
{
public TransLabel()
{
this.SetStyle( ControlStyles.Opaque, true);
this.SetStyle( ControlStyles.OptimizedDoubleBuffer, false);
}

protected override CreateParams CreateParams
{
get
{
CreateParams createParams = base.CreateParams;
// 32 is WS_EX_TRANSPARENT.
createParams.ExStyle = createParams.ExStyle | 32;
return createParams;
}
}
}
}
