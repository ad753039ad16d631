/*
 * Subclasses TabControl without adding or overriding anything, so behaviour is unchanged.
 */
using System.Windows.Forms;

namespace dk.dalvilix.Forms.Components
{
	public class XTabControl : TabControl
	{
	}
}
