/*
 * Runs delegates on the thread that owns a Windows Forms form, through the form's Invoke and
 * BeginInvoke, so other threads can reach UI code through the IAsyncExecuter and ISyncExecuter
 * interfaces. An executer either wraps a form the caller already has or creates its own hidden
 * InvokeForm for the purpose. The static Inst first returns the executer built on the current
 * thread, then a shared one, created on demand from the active form or from a new hidden form.
 * Each Exec method runs the work inline when the caller is already on the form's thread and
 * marshals it otherwise. The Func variants report a value or an exception through AsyncRes.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using dk.dalvilix.Job;
using System.ComponentModel;

namespace dk.dalvilix.GUI
{
    public class GuiExecuter : IAsyncExecuter, ISyncExecuter
    {
        /// <summary>
        /// The form whose thread runs marshalled delegates: either a caller's form or a private
        /// InvokeForm.
        /// </summary>
        private Form _invokeform;
        protected Form invokeform { get { return _invokeform; } }

        /// <summary>
        /// Borderless, zero-size, disabled form kept out of the taskbar, whose only job is to own a
        /// window handle for Invoke; white is both its back colour and its transparency key, so it
        /// shows nothing.
        /// </summary>
        class InvokeForm : Form
        {
            Container components;
            IGuiExecuterCallback callback;
            bool systemShutdown;

            public InvokeForm()
            {
                InitializeComponent();
            }

            protected override void CreateHandle()
            {
                base.CreateHandle();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && components != null)
                    components.Dispose();
                base.Dispose(disposing);
            }

            public void setCallback(IGuiExecuterCallback obj)
            {
                callback = obj;
            }

            #region Windows Form Designer generated code
            void InitializeComponent()
            {
                this.AutoScaleMode = AutoScaleMode.None;
                this.AutoScaleBaseSize = new Size(5, 13);
                this.BackColor = Color.White;
                this.CausesValidation = false;
                this.ClientSize = new Size(0, 0);
                this.ControlBox = false;
                this.Enabled = false;
                this.FormBorderStyle = FormBorderStyle.None;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "InvokeForm";
                this.ShowInTaskbar = false;
                this.StartPosition = FormStartPosition.Manual; 
                this.TransparencyKey = Color.White;
                this.Closing += new CancelEventHandler(Invokeform_Closing);

            } 
            #endregion

            /// <summary>
            /// A visible form refuses to close unless the session is ending, so callers hide it
            /// first (Enabled = false); the callback hears closing() only when the close actually
            /// goes ahead.
            /// </summary>
            private void Invokeform_Closing(object sender, CancelEventArgs e)
            {
                e.Cancel = !systemShutdown && this.Visible;
                if (!e.Cancel && callback != null) callback.closing();
            }
            /// <summary>
            /// Any exception raised while handling a message is caught and dropped here, so it
            /// never reaches the message loop.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                try
                {
                    const int WM_QUERYENDSESSION = 0x0011;		/* System wishes to shutdown */

                    // Marks the session end so that the Closing handler then lets a visible form
                    // close.
                    if (m.Msg == WM_QUERYENDSESSION)
                    {
                        systemShutdown = true;
                    }

                    base.WndProc(ref m);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Guards the shared instance, which several threads may read or set at once.
        /// </summary>
        private static object syncObject = new object();
        private static GuiExecuter instance;

        /// <summary>
        /// Set on whichever thread runs the (Icon, string) constructor, so Inst on that thread
        /// returns that executer instead of the shared one.
        /// </summary>
        [ThreadStatic]
        static GuiExecuter threadInstance = null;

        /// <summary>
        /// Lookup order: the current thread's executer, then the shared instance, then a new one
        /// wrapping Form.ActiveForm, and only if no form is active a new hidden form. That form is
        /// made visible so its handle exists before any Invoke.
        /// </summary>
        public static GuiExecuter Inst
        {
            get
            {
                lock (syncObject)
                {
                    if(null != threadInstance) return threadInstance;
                    if (instance == null)
                    {
                        // create from active form
                        if(null != Form.ActiveForm) instance = new GuiExecuter(Form.ActiveForm);
                        // create from new form
                        else
                        {
                            instance = new GuiExecuter(null, Application.ProductName);
                            instance.Enabled = true;
                        }
                    }
                    return instance; 
                }
            }
        }

        /// <summary>
        /// Builds a private InvokeForm at (-200, -100), off the visible desktop, records this
        /// executer for the current thread, and becomes the shared instance if none exists yet.
        /// </summary>
        public GuiExecuter(Icon icon, string text)
        {
            lock (this)
            {
                _invokeform = new InvokeForm();
                threadInstance = this;
                _invokeform.Left = -200;
                _invokeform.Top = -100;
                if (icon != null)
                    _invokeform.Icon = icon;
                if (text != null)
                    _invokeform.Text = text;
                lock (syncObject)
                {
                    if (instance == null)
                        instance = this;
                }
            }
        }

        /// <summary>
        /// Wraps the given form as is; the first executer constructed in the process also becomes
        /// the shared instance.
        /// </summary>
        internal GuiExecuter(Form frm)
        {
            lock (this)
            {
                _invokeform = frm;
                lock (syncObject)
                {
                    if (instance == null)
                        instance = this;
                }
            }
        }

        /// <summary>
        /// Mirrors the form's visibility. Turning it on also creates the window handle if missing,
        /// which Invoke and BeginInvoke need before they can marshal anything.
        /// </summary>
        public bool Enabled
        {
            get { return _invokeform.Visible; }
            set
            {
                _invokeform.Visible = value;
                if (value && !_invokeform.IsHandleCreated)
                    _invokeform.CreateControl();
            }
        }

        public object Invoke(Delegate method, object[] args)
        {
            return invokeform.Invoke(method, args);
        }

        public object Invoke(Delegate method)
        {
            return invokeform.Invoke(method);
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            return invokeform.BeginInvoke(method, args);
        }

        public IAsyncResult BeginInvoke(Delegate method)
        {
            return invokeform.BeginInvoke(method);
        }

        /// <summary>
        /// Only a private InvokeForm can take a callback; for a wrapped caller form this does
        /// nothing.
        /// </summary>
        public void setCallback(IGuiExecuterCallback obj)
        {
            InvokeForm inv = _invokeform as InvokeForm;
            if (inv != null) inv.setCallback(obj);
        }

        public object EndInvoke(IAsyncResult asyncResult)
        {
            return invokeform.EndInvoke(asyncResult);
        }

        /// <summary>
        /// del() returns a delegate bound to the command's command() method, so the command runs on
        /// the form's thread and its return value comes back.
        /// </summary>
        public object Invoke(ThreadCommand command)
        {
            return Invoke(command.del());
        }

        public IAsyncResult BeginInvoke(ThreadCommand command)
        {
            return invokeform.BeginInvoke(command.del());
        }

        /// <summary>
        /// Off the form's thread the action is posted and this returns at once. On it, the action
        /// runs inline unless force is set; force defers it to the message queue even there.
        /// </summary>
        public void AsyncExec(Action action, bool force = false)
        {
            if (force || invokeform.InvokeRequired) BeginInvoke(action);
            else action();
        }

        /// <summary>
        /// The func's value or exception is stored in the AsyncRes rather than thrown; when run
        /// inline, the result is already complete on return.
        /// </summary>
        public IAsyncRes<T> AsyncExec<T>(Func<T> func, bool force = false)
        {
            AsyncRes<T> result = new AsyncRes<T>();
            Action action = () =>
            {
                try 
                {
                    result.SetSuccess(func());
                }
                catch (Exception exc)
                {
                    result.SetFailure(exc);
                }
            };

            AsyncExec(action, force);
            return result;
        }

        /// <summary>
        /// The func itself returns an IAsyncRes, so AsyncExec yields a result of a result, which is
        /// handed to NestedAsyncRes.
        /// </summary>
        public IAsyncRes<T> AsyncNestedExec<T>(Func<IAsyncRes<T>>  func, bool force = false)
        {
            return new NestedAsyncRes<T>(this.AsyncExec(func, force));
        }

        /// <summary>
        /// Blocks the caller until the action has finished on the form's thread.
        /// </summary>
        public void SyncExec(Action action)
        {
            if (invokeform.InvokeRequired)
                Invoke(action);
            else
                action();
        }

        /// <summary>
        /// The exception is caught on the form's thread and stored; Result then rethrows it on the
        /// caller's thread without waiting, since the action has already run.
        /// </summary>
        public T SyncExec<T>(Func<T> func)
        {
            AsyncRes<T> result = new AsyncRes<T>();
            Action action = () =>
            {
                try
                {
                    result.SetSuccess(func());
                }
                catch (Exception exc)
                {
                    result.SetFailure(exc);
                }
            };

            SyncExec(action);
            return result.Result;
        }
    }
}
