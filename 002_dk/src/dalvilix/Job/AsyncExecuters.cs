/*
 * Executers not tied to any thread. DummyInvokable runs every request inline on the caller's
 * thread and ignores force. NoExecuter never runs the work: in ignore mode it reports default
 * results, otherwise it throws NotExecuted or stores it in the result.
 */
using System;

namespace dk.dalvilix.Job
{
	#region DummyInvokable

	class DummyInvokable : IAsyncExecuter, ISyncExecuter
	{
		public void AsyncExec(Action action, bool force = false)
		{
			action();
		}

        /// <summary>
        /// Runs func at once, so the returned result is always complete; an exception is stored,
        /// not thrown.
        /// </summary>
        public IAsyncRes<T> AsyncExec<T>(Func<T> func, bool force = false)
		{
			AsyncRes<T> result = new AsyncRes<T>();

			try
			{
				result.SetSuccess(func());
			}
			catch(Exception exc)
			{
				result.SetFailure(exc);
			}
            return result;
		}

		public IAsyncRes<T> AsyncNestedExec<T>(Func<IAsyncRes<T>> func, bool force = false)
		{
			return new NestedAsyncRes<T>(AsyncExec(func, force));
		}

		public void SyncExec(Action action)
		{
			AsyncExec(action, false);
		}

		public T SyncExec<T>(Func<T> func)
		{
            // Result rethrows any exception the func raised.
            return AsyncExec(func, false).Result;
		}

		private static DummyInvokable instance = new DummyInvokable();
		public static DummyInvokable Instance { get { return instance; } }
	}
	#endregion
	#region Exceptions
	public class NotExecuted : Exception { public override string Message { get { return "Not Executed"; } } }
	#endregion

	#region NoExecuter

	public class NoExecuter : IAsyncExecuter, ISyncExecuter
	{
        /// <summary>
        /// Shared instances: one that ignores each request, one that fails it.
        /// </summary>
        static public NoExecuter IgnoreExecuter = new NoExecuter(true);
        static public NoExecuter FailExecuter = new NoExecuter(false);

		public NoExecuter(bool ignore = true)
		{
			this.ignore = ignore;
		}

		public void AsyncExec(Action action, bool force = false)
		{
			if(!ignore) throw new NotExecuted();
		}

		/// <summary>
		/// func is never called. Ignore mode succeeds with default(T), for example null or 0;
		/// otherwise the failure is stored in the result, not thrown.
		/// </summary>
		public IAsyncRes<T> AsyncExec<T>(Func<T> func, bool force = false)
		{
			AsyncRes<T> result = new AsyncRes<T>();
			if(!ignore) result.SetFailure(new NotExecuted());
			else result.SetSuccess(default(T));
			return result;
		}

		public IAsyncRes<T> AsyncNestedExec<T>(Func<IAsyncRes<T>> func, bool force = false)
		{
			// The inner func is not called here either, so the nested result carries only default
			// or NotExecuted.
			return new NestedAsyncRes<T>(AsyncExec(func, false));
		}

		public void SyncExec(Action action)
		{
			if(!ignore) throw new NotExecuted();
		}

		public T SyncExec<T>(Func<T> func)
		{
			if(!ignore)throw new NotExecuted();
			return default(T);
		}

		bool ignore;
	}
	#endregion
}
