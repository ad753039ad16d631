using System.Diagnostics;

namespace dk.dalvilix.Util
{
	public static class ProcessUtil
	{
		/// <summary>
		/// The Windows session of this process.
		/// </summary>
		public static int getSessionId()
		{
			return Process.GetCurrentProcess().SessionId;
		}
	}
}
