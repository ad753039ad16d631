using System;

namespace dk.dalvilix.Job
{
	/// <summary>
	/// Finishes with map applied to the source's result; an error of the source or of map is passed on.
	/// </summary>
	public class AsyncResMap<TIn, TOut> : AsyncRes<TOut>
	{
		public AsyncResMap(IAsyncRes<TIn> source, Func<TIn, TOut> map)
		{
			source.finished += (sender, result, error) =>
			{
				if(null != error) { SetFailure(error); return; }
				TOut value;
				try { value = map(result); }
				catch(Exception e) { SetFailure(e); return; }
				SetSuccess(value);
			};
		}
	}
}
