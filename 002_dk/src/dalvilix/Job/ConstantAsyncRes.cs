namespace dk.dalvilix.Job
{
	/// <summary>
	/// A result that is finished from the start.
	/// </summary>
	public class ConstantAsyncRes<T> : AsyncRes<T>
	{
		public ConstantAsyncRes(T value)
		{
			SetSuccess(value);
		}
	}
}
