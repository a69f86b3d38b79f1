// Stand-in for NorthernApex.Windows.Forms.BigMessageBox, the maker's large message box: the
// ordinary message box shows the message.
using System.Windows.Forms;

namespace NorthernApex.Windows.Forms
{
    public static class BigMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            return MessageBox.Show(text, caption, buttons, icon, defaultButton, options);
        }
    }
}
