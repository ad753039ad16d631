/*
 * Async result with a WaitHandle to block on, the T Result, and the inherited finished event.
 */
using System.Threading;

namespace dk.dalvilix.Job
{
	public interface IAsyncRes<T>: IAsyncEvent<T>
	{
    	WaitHandle AsyncWaitHandle { get; }
    	T Result { get; }
	}
}
