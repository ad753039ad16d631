using System;

namespace dk.dalvilix.Job
{
	/// <summary>
	/// Continuations on a result. Each returns the same result, so calls chain. Given an executer,
	/// the callback runs on it (e.g. the GUI thread); otherwise on the thread that finishes the result.
	/// </summary>
	public static class AsyncResExtensions
	{
		public static IAsyncRes<T> OnSuccess<T>(this IAsyncRes<T> r, Action<object, T> onSuccess, IAsyncExecuter exec = null)
		{
			return r.OnFinished((s, v, e) => { if(null == e) onSuccess(s, v); }, exec);
		}

		public static IAsyncRes<T> OnError<T>(this IAsyncRes<T> r, Action<object, Exception> onError, IAsyncExecuter exec = null)
		{
			return r.OnFinished((s, v, e) => { if(null != e) onError(s, e); }, exec);
		}

		public static IAsyncRes<T> OnFinished<T>(this IAsyncRes<T> r, Action<object, T, Exception> onFinished, IAsyncExecuter exec = null)
		{
			r.finished += (s, v, e) =>
			{
				if(null == exec) onFinished(s, v, e);
				else exec.AsyncExec(() => onFinished(s, v, e));
			};
			return r;
		}
	}
}
