/*
 * Runs a Func<T> or an Action synchronously, and the generic overload returns T.
 */
using System;

namespace dk.dalvilix.Job
{
	public interface ISyncExecuter
	{
    	T SyncExec<T>(Func<T> func);
    	void SyncExec(Action action);
	}
}
