/*
 * Nests a Severity enum whose four levels are numbered 0 through 3.
 */
namespace dk.dalvilix.Debug
{
	public class DebugInfo
	{
		public enum Severity
		{
			Debug,
			Information,
			Warning,
			Error
		}
	}
}
