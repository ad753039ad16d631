/*
 * Runs a main form created by the caller on its own STA thread with its own message loop, and
 * forwards every executer call to a GuiExecuter for that form. Start hands out its AsyncRes at
 * once and completes it from the new thread. The form is created there, Init runs, and the result
 * succeeds just before Application.Run blocks. When the loop ends, Cleanup runs and the thread and
 * form references are cleared.
 */
using System;
using System.Windows.Forms;
using dk.dalvilix.Job;
using System.Threading;

namespace dk.dalvilix.GUI
{
    public class GuiThread : IAsyncExecuter, ISyncExecuter
    {
        public Thread TheThread { get; private set; }

        public Form MainForm { get; private set; }

        IAsyncExecuter formexecuter = null;
        /// <summary>
        /// Created on first use from MainForm, so it is valid only after Start's result has
        /// succeeded.
        /// </summary>
        public IAsyncExecuter FormExecuter { get { if (null == formexecuter) formexecuter = MainForm.Executer(); return formexecuter; } }

        private GuiThread()
        {
        }

        /// <summary>
        /// An exception from CreateMainForm, Init or the message loop fails the result. Once
        /// success is set, a later failure only reaches the already completed result.
        /// </summary>
        static public AsyncRes<GuiThread> Start(Func<Form> CreateMainForm, Action<GuiThread> Init = null, Action<GuiThread> Cleanup = null)
        {
            AsyncRes<GuiThread> result = new AsyncRes<GuiThread>();

            GuiThread GT = new GuiThread();
            GT.TheThread = new Thread(() =>
            {
                // Thread local values
                try
                {
                    GT.MainForm = CreateMainForm();
                    if (null != Init) Init(GT);

                    result.SetSuccess(GT);
                    // Blocks until the main form closes; the finally block below then runs on this
                    // thread.
                    System.Windows.Forms.Application.Run(GT.MainForm);
                }
                catch (Exception exc)
                { result.SetFailure(exc); }
                finally
                {
                    if (null != Cleanup) Cleanup(GT);
                    GT.TheThread = null;
                    GT.MainForm = null;
                }
            });
            // Windows Forms needs a single-threaded apartment on the thread that runs its message
            // loop.
            GT.TheThread.SetApartmentState(ApartmentState.STA);
            GT.TheThread.Start();

            return result;
        }

        static public GuiThread SyncStart(Func<Form> CreateMainForm, Action<GuiThread> Init = null, Action<GuiThread> Cleanup = null)
        {
            return Start(CreateMainForm, Init, Cleanup).Result;
        }

        /// <summary>
        /// Closes the main form on its own thread, which ends Application.Run and so triggers
        /// Cleanup. Does nothing once MainForm has been cleared, and the lock keeps two Stop calls
        /// from overlapping.
        /// </summary>
        public void Stop()
        {
            lock (this)
            {
                Form form = MainForm;
                if (null == form) return;
                form.Executer().SyncExec(() =>
                {
                    form.Close();
                });
            }
        }

        // IAsyncExecuter impl
        public void AsyncExec(Action action, bool force = false)
        {
            FormExecuter.AsyncExec(action, force);
        }
        public IAsyncRes<T> AsyncExec<T>(Func<T> func, bool force = false)
        {
            return FormExecuter.AsyncExec(func, force);
        }

        public IAsyncRes<T> AsyncNestedExec<T>(Func<IAsyncRes<T>> func, bool force = false)
        {
            return FormExecuter.AsyncNestedExec(func, force);
        }

        // ISyncExecuter impl
        public void SyncExec(Action action)
        {
            ((ISyncExecuter)FormExecuter).SyncExec(action);
        }
        public T SyncExec<T>(Func<T> func)
        {
            return ((ISyncExecuter)FormExecuter).SyncExec(func);
        }
    }

}
