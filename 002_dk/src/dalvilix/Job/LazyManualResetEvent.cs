using System.Threading;

namespace dk.dalvilix.Job
{
	/// <summary>
	/// A manual-reset event that can say whether it is set without blocking.
	/// </summary>
	public class LazyManualResetEvent : EventWaitHandle
	{
		public LazyManualResetEvent(bool initialState) : base(initialState, EventResetMode.ManualReset)
		{
		}

		public bool IsSet { get { return WaitOne(0); } }
	}
}
