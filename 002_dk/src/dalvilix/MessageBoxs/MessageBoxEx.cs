/*
 * Both methods hand their arguments straight to MessageBox.Show and return the button the user
 * chose; ShowWarning always uses the warning icon and lets the caller pick the default button.
 */
using System.Windows.Forms;

namespace dk.dalvilix.MessageBoxs
{
	/// <summary>
	/// Message boxes of the client, over MessageBox.Show.
	/// </summary>
	public static class MessageBoxEx
	{
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(owner, text, caption, buttons, icon);
		}

		public static DialogResult ShowWarning(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
		{
			return MessageBox.Show(owner, text, caption, buttons, MessageBoxIcon.Warning, defaultButton);
		}
	}
}
