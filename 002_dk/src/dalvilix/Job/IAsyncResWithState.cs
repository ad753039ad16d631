/*
 * Adds a read-only State of type STATETYPE to the async result contract.
 */
namespace dk.dalvilix.Job
{
	public interface IAsyncRes<T, STATETYPE>: IAsyncRes<T>, IAsyncEvent<T>
	{
		STATETYPE State { get; }
	}
}
