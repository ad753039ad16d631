/*
 * Exposes a finished event whose handlers get a T result and an Exception.
 */
namespace dk.dalvilix.Job
{
	public interface IAsyncEvent<T>
	{
		event AsyncResEventHandler<T> finished;
	}
}
