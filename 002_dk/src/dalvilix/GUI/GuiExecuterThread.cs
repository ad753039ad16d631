using System;
using System.Windows.Forms;
using System.Threading;
using dk.dalvilix.Job;

namespace dk.dalvilix.GUI
{
    /// <summary>
    /// A hidden-form executer that runs its own STA thread and message loop.
    /// </summary>
    public class GuiExecuterThread : GuiExecuter
    {
        public Thread TheThread { get; private set; }
        ApplicationContext context;

        /// <summary>
        /// This runs on the new thread, so the hidden form and the thread instance belong to that
        /// thread.
        /// </summary>
        private GuiExecuterThread() : base(null, null) { }

        static public IAsyncRes<GuiExecuterThread> Start(Action<GuiExecuterThread> init = null, Action<GuiExecuterThread> cleanup = null)
        {
            AsyncRes<GuiExecuterThread> result = new AsyncRes<GuiExecuterThread>();

            Thread thread = new Thread(() =>
            {
                // Thread local values
                GuiExecuterThread ge = new GuiExecuterThread();
                try
                {
                    ge = new GuiExecuterThread();
                    ge.TheThread = Thread.CurrentThread;
                    // Showing the form creates the handle that invocations need.
                    ge.Enabled = true;
                    if (null != init) init(ge);

                    // Reported before Application.Run, so callers can use the executer while the
                    // loop runs.
                    result.SetSuccess(ge);
                    System.Windows.Forms.Application.Run(ge.context = new ApplicationContext(ge.invokeform));
                }
                catch (Exception exc)
                { result.SetFailure(exc); }
                finally
                {
                    // A throwing cleanup is ignored so the form is still hidden.
                    try 
                    {
                        if (null != cleanup) cleanup(ge);
                    }
                    catch(Exception){}

                    ge.Enabled = false;
                    ge = null;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            return result;
        }

        static public GuiExecuterThread StartSync(Action<GuiExecuterThread> init = null, Action<GuiExecuterThread> cleanup = null)
        {
            return Start(init, cleanup).Result;
        }

        public void Stop()
        {
            // Runs on the executer thread. The form is hidden first because InvokeForm refuses to
            // close while visible; ExitThread closes it and ends Application.Run (under Mono, the
            // close alone leaves the loop running).
            SyncExec(() =>
            {
                Enabled = false;
                System.Windows.Forms.Application.ExitThread();
            });
        }

        /// <summary>
        /// Runs on the executer thread and ends its loop without closing its forms, so unlike Stop it needs no
        /// lock that Application.Exit holds while it closes every form.
        /// </summary>
        internal void ExitLoop()
        {
            context.ExitThread();
        }
    }
}
