/*
 * Contract for objects that receive a closing() call, which takes no arguments and returns
 * nothing.
 */
namespace dk.dalvilix.GUI
{
	public interface IGuiExecuterCallback
	{
		void closing();
	}
}
