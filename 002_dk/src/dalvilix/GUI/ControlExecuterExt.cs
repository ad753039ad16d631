/*
 * Gives any control a new GuiExecuter that marshals calls onto the control's containing form.
 */
using System.Windows.Forms;

namespace dk.dalvilix.GUI
{
    public static class ControlExecuterExt
    {
        public static GuiExecuter Executer(this Control control)
        {
            return new GuiExecuter(control.FindForm());
        }
    }
}
