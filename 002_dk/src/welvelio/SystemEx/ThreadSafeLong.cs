/*
 * Interlocked reads and writes keep the 64-bit value from being seen half-written.
 */
using System.Threading;

namespace dk.welvelio.SystemEx
{
	/// <summary>
	/// A long shared between threads.
	/// </summary>
	public class ThreadSafeLong
	{
		long value;

		public ThreadSafeLong(long value) { this.value = value; }

		public long Value
		{
			get { return Interlocked.Read(ref value); }
			set { Interlocked.Exchange(ref this.value, value); }
		}

		/// <summary>
		/// Truncates to the low 32 bits, or throws in a checked context.
		/// </summary>
		public static explicit operator int(ThreadSafeLong l) { return (int)l.Value; }
	}
}
