using System.Threading;

namespace dk.welvelio.SystemEx
{
	/// <summary>
	/// A bool shared between threads; TrySet is a compare-and-set.
	/// </summary>
	public class ThreadSafeBool
	{
		int value;

		public ThreadSafeBool() { }
		public ThreadSafeBool(bool value) { this.value = value ? 1 : 0; }

		public bool Value
		{
			get { return Volatile.Read(ref value) != 0; }
			set { Interlocked.Exchange(ref this.value, value ? 1 : 0); }
		}

		/// <summary>
		/// Sets v and returns true only when the value was not v before.
		/// </summary>
		public bool TrySet(bool v)
		{
			int n = v ? 1 : 0;
			return Interlocked.CompareExchange(ref value, n, 1 - n) == 1 - n;
		}
	}
}
