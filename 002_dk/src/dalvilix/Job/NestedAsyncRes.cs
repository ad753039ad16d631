namespace dk.dalvilix.Job
{
	/// <summary>
	/// Flattens a result whose value is itself a result: it finishes when the inner one does,
	/// and carries an error from either. A missing inner result gives the default value.
	/// </summary>
	public class NestedAsyncRes<T> : AsyncRes<T>
	{
		public NestedAsyncRes(IAsyncRes<IAsyncRes<T>> outer)
		{
			outer.finished += (sender, inner, error) =>
			{
				if(null != error) SetFailure(error);
				else if(null == inner) SetSuccess(default(T));
				else inner.finished += (s, result, innerError) => SetResult(result, innerError);
			};
		}
	}
}
