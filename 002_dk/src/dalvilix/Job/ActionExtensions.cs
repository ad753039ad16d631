/*
 * Wraps actions so that calling them dispatches the work through an executer instead of running it
 * in place. Sync binding blocks the caller until the executer has run the action. Async binding
 * may return first and passes force through. Provider binding asks for the executer at each call
 * and drops the call when none is given. Ps fixes all arguments now and yields a parameterless
 * action, for example to feed the plain Action overloads.
 */
using System;

namespace dk.dalvilix.Job
{
	public static class ActionExtensions
	{
		#region SyncExecution binding
		/// <summary>
		/// The returned action blocks until the executer has run the wrapped one.
		/// </summary>
		public static Action BindSyncExecTo(this Action action, ISyncExecuter executer)
		{
			return () =>
			{
				executer.SyncExec(action);
			};

		}

		/// <summary>
		/// Arguments are captured at call time and carried to the executer's thread in a closure.
		/// </summary>
		public static Action<T1> BindSyncExecTo<T1>(this Action<T1> action, ISyncExecuter executer)
		{
			return (t1) =>
				{
					executer.SyncExec(() => action(t1));
				};
		}

		public static Action<T1, T2> BindSyncExecTo<T1, T2>(this Action<T1, T2> action, ISyncExecuter executer)
		{
			return (t1, t2) =>
				{
					executer.SyncExec(() => action(t1, t2));
				};
		}
		public static Action<T1, T2, T3> BindSyncExecTo<T1, T2, T3>(this Action<T1, T2, T3> action, ISyncExecuter executer)
		{
			return (t1, t2, t3) =>
				{
					executer.SyncExec(() => action(t1, t2, t3));
				};
		}
		public static Action<T1, T2, T3, T4> BindSyncExecTo<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, ISyncExecuter executer)
		{
			return (t1, t2, t3, t4) =>
				{
					executer.SyncExec(() => action(t1, t2, t3, t4));
				};
		}
		#endregion
		#region AsyncExecution binding
		/// <summary>
		/// The returned action may come back before the wrapped one has run; force is passed
		/// unchanged to AsyncExec.
		/// </summary>
		public static Action BindAsyncExecTo(this Action action, IAsyncExecuter executer, bool force = false)
		{
			return () =>
			{
				executer.AsyncExec(action, force);
			};

		}

		public static Action<T1> BindAsyncExecTo<T1>(this Action<T1> action, IAsyncExecuter executer, bool force = false)
		{
			return (t1) =>
			{
				executer.AsyncExec(() => action(t1), force);
			};
		}

		public static Action<T1, T2> BindAsyncExecTo<T1, T2>(this Action<T1, T2> action, IAsyncExecuter executer, bool force = false)
		{
			return (t1, t2) =>
			{
				executer.AsyncExec(() => action(t1, t2), force);
			};
		}

		public static Action<T1, T2, T3> BindAsyncExecTo<T1, T2, T3>(this Action<T1, T2, T3> action, IAsyncExecuter executer, bool force = false)
		{
			return (t1, t2, t3) =>
			{
				executer.AsyncExec(() => action(t1, t2, t3), force);
			};
		}

		public static Action<T1, T2, T3, T4> BindAsyncExecTo<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, IAsyncExecuter executer, bool force = false)
		{
			return (t1, t2, t3, t4) =>
			{
				executer.AsyncExec(() => action(t1, t2, t3, t4), force);
			};
		}
		#endregion
        #region AsyncExecution (provider mode) binding

        /// <summary>
        /// The provider is called at each invocation, so the target executer may change over time;
        /// a null answer falls back to IgnoreExecuter, which silently drops the call.
        /// </summary>
        public static Action BindAsyncExecTo(this Action action, Func<IAsyncExecuter> getExecuter, bool force = false)
        {
            return () =>
            {
                (getExecuter() ?? NoExecuter.IgnoreExecuter).AsyncExec(action, force);
            };

        }

        public static Action<T1> BindAsyncExecTo<T1>(this Action<T1> action, Func<IAsyncExecuter> getExecuter, bool force = false)
        {
            return (t1) =>
            {
                (getExecuter() ?? NoExecuter.IgnoreExecuter).AsyncExec(() => action(t1), force);
            };
        }

        public static Action<T1, T2> BindAsyncExecTo<T1, T2>(this Action<T1, T2> action, Func<IAsyncExecuter> getExecuter, bool force = false)
        {
            return (t1, t2) =>
            {
                (getExecuter() ?? NoExecuter.IgnoreExecuter).AsyncExec(() => action(t1, t2), force);
            };
        }

        public static Action<T1, T2, T3> BindAsyncExecTo<T1, T2, T3> (this Action<T1, T2,T3> action, Func<IAsyncExecuter> getExecuter, bool force = false)
        {
            return (t1, t2, t3) =>
            {
                (getExecuter() ?? NoExecuter.IgnoreExecuter).AsyncExec(() => action(t1, t2, t3), force);
            };
        }

        public static Action<T1, T2, T3, T4> BindAsyncExecTo<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, Func<IAsyncExecuter> getExecuter, bool force = false)
        {
            return (t1, t2, t3, t4) =>
            {
                (getExecuter() ?? NoExecuter.IgnoreExecuter).AsyncExec(() => action(t1, t2, t3, t4), force);
            };
        }
        #endregion
		#region Partial APply
		/// <summary>
		/// Example: Ps(a, 5) returns an action that later calls a(5); the argument is fixed now,
		/// not read at call time.
		/// </summary>
		public static Action Ps<T1>(this Action<T1> action, T1 t1)
		{ return () => action(t1); }
		public static Action Ps<T1, T2>(this Action<T1, T2> action, T1 t1, T2 t2)
		{ return () => action(t1, t2); }
		public static Action Ps<T1, T2, T3>(this Action<T1, T2, T3> action, T1 t1, T2 t2, T3 t3)
		{ return () => action(t1, t2, t3); }
		public static Action Ps<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 t1, T2 t2, T3 t3, T4 t4)
		{ return () => action(t1, t2, t3, t4); }
		#endregion
	}
}
