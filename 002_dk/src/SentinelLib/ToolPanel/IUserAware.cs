namespace SentinelLib.ToolPanel
{
	/// <summary>A tool told of the journal's current user (both null when no one is logged in).</summary>
	public interface IUserAware
	{
		void UserChanged(string ydernr, string initialer);
	}
}
