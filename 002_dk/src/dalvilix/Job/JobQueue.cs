using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace dk.dalvilix.Job
{
	/// <summary>
	/// Runs queued jobs on its own worker threads. A job of higher priority P runs before any queued
	/// job of lower priority; jobs of equal priority run in queue order. The forms without a priority
	/// use default(P); force is ignored, as every job is queued. AllDone is set while nothing is
	/// queued or running. Dispose stops taking jobs (later ones fail with ObjectDisposedException),
	/// lets the workers finish what is queued and waits for them up to the given time.
	/// </summary>
	public class JobQueue<P> : IAsyncExecuter, IDisposable
	{
		readonly SortedDictionary<P, Queue<Action>> queues = new SortedDictionary<P, Queue<Action>>(Comparer<P>.Create((a, b) => Comparer<P>.Default.Compare(b, a)));
		readonly ManualResetEvent allDone = new ManualResetEvent(true);
		readonly Thread[] workers;
		int pending;
		bool disposed;

		/// <param name="workers">number of worker threads; 1 keeps the jobs in order</param>
		/// <param name="background">worker threads do not keep the process alive</param>
		public JobQueue(int workers, bool background)
		{
			this.workers = Enumerable.Range(0, workers).Select(i => new Thread(Work) { IsBackground = background, Name = "JobQueue" }).ToArray();
			foreach(Thread t in this.workers) t.Start();
		}

		public System.Threading.WaitHandle AllDone { get { return allDone; } }

		public IAsyncRes<T> AsyncExec<T>(Func<T> func, P priority)
		{
			AsyncRes<T> result = new AsyncRes<T>();
			if(!Enqueue(priority, () => Run(func, result)))
				result.SetFailure(new ObjectDisposedException(GetType().Name));
			return result;
		}

		public IAsyncRes<T> AsyncExec<T>(Func<T> func, bool force = false)
		{
			return AsyncExec(func, default(P));
		}

		public void AsyncExec(Action action, bool force = false)
		{
			Enqueue(default(P), action);
		}

		public IAsyncRes<T> AsyncNestedExec<T>(Func<IAsyncRes<T>> func, bool force = false)
		{
			return new NestedAsyncRes<T>(AsyncExec(func, default(P)));
		}

		/// <summary>
		/// On one of this queue's workers the function runs at once, so it cannot wait for itself.
		/// </summary>
		public T SyncExec<T>(Func<T> func)
		{
			return workers.Contains(Thread.CurrentThread) ? func() : AsyncExec(func, default(P)).Result;
		}

		public void SyncExec(Action action)
		{
			SyncExec<bool>(() => { action(); return true; });
		}

		public void Dispose(int ms)
		{
			lock(queues)
			{
				disposed = true;
				Monitor.PulseAll(queues);
			}
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			foreach(Thread t in workers)
				if(t != Thread.CurrentThread)
					t.Join(ms < 0 ? Timeout.Infinite : Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds));
		}

		public void Dispose()
		{
			Dispose(Timeout.Infinite);
		}

		static void Run<T>(Func<T> func, AsyncRes<T> result)
		{
			T value;
			try { value = func(); }
			catch(Exception e) { result.SetFailure(e); return; }
			result.SetSuccess(value);
		}

		bool Enqueue(P priority, Action job)
		{
			lock(queues)
			{
				if(disposed) return false;
				Queue<Action> q;
				if(!queues.TryGetValue(priority, out q)) queues[priority] = q = new Queue<Action>();
				q.Enqueue(job);
				if(pending++ == 0) allDone.Reset();
				Monitor.Pulse(queues);
				return true;
			}
		}

		void Work()
		{
			while(true)
			{
				Action job;
				lock(queues)
				{
					while(queues.Count == 0 && !disposed) Monitor.Wait(queues);
					if(queues.Count == 0) return;
					KeyValuePair<P, Queue<Action>> first = queues.First();
					job = first.Value.Dequeue();
					if(first.Value.Count == 0) queues.Remove(first.Key);
				}
				try { job(); }
				catch(Exception) { }
				lock(queues)
				{
					if(--pending == 0) allDone.Set();
				}
			}
		}
	}

	public static class JobQueue
	{
		static readonly JobQueue<int> def = new JobQueue<int>(2, true);

		/// <summary>
		/// A shared JobQueue&lt;int&gt; with two background workers for jobs that belong to no queue.
		/// </summary>
		public static IAsyncExecuter Default { get { return def; } }
	}
}
