using System;

namespace dk.dalvilix.Job
{
	/// <summary>
	/// One-shot result. The producer sets it once, and readers either block on Result or subscribe
	/// to finished.
	/// </summary>
	public class AsyncRes<T> : IAsyncRes<T>, IAsyncEvent<T>
	{
		public void SetResult(T result, Exception error)
		{
			// Fields are stored before the handle is set, so a woken waiter sees them.
			this.result = result;
			this.error = error;

			// must do ... otherwise Result will not wakeup and 
			// so no one will fetch this result ...
			AsyncResEventHandler<T> subscribers;
			lock(this) { asyncWaitHandle.Set(); subscribers = finishedHandlers; }

			// Subscribers run on the thread that reports the result.
			if(null != subscribers) subscribers(this, result, error);
		}

		public AsyncRes<T> SetSuccess(T result)
		{
			SetResult(result, error);
			return this;
		}
		
		public AsyncRes<T> SetFailure(Exception error)
		{
			SetResult(result, error);
			return this;
		}

		public event AsyncResEventHandler<T> finished
		{
			add 
			{
				bool isSet;
				lock(this) { finishedHandlers += value; isSet = asyncWaitHandle.IsSet; }
				// A subscriber added after completion is called at once, so late subscribers still
				// get the result.
				if(isSet)
					value(this, result, error);	//if result already reported directly call event to new added callback
			}
			remove { lock(this) finishedHandlers -= value; }
		}


// IAsyncResult impl
        public System.Threading.WaitHandle AsyncWaitHandle { get { return asyncWaitHandle;} }
        public T Result 
        { 
            get 
            { 
                // Blocks until set. A stored error is rethrown on the reader's thread instead of
                // being returned.
                if (!asyncWaitHandle.IsSet) 
                    AsyncWaitHandle.WaitOne(); 
                if(null != error) throw error;
                return result;
            } 
        }
        /// <summary>
        /// The cast blocks just like Result does.
        /// </summary>
        public static explicit operator T(AsyncRes<T> inst) { return inst.Result; }
        // IAsyncResult impl end

        T result; Exception error;
        AsyncResEventHandler<T> finishedHandlers;
        LazyManualResetEvent asyncWaitHandle = new LazyManualResetEvent(false);
	}
}
