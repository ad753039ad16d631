/*
 * Adds async execution to ISyncExecuter, and every overload takes a force flag that defaults to
 * false.
 */
using System;
namespace dk.dalvilix.Job
{
	public interface IAsyncExecuter : ISyncExecuter
	{
		IAsyncRes<T> AsyncExec<T>(Func<T> func, Boolean force=false);
		void AsyncExec(Action action, Boolean force=false);
		IAsyncRes<T> AsyncNestedExec<T>(Func<IAsyncRes<T>> func, Boolean force=false);
	}
}
