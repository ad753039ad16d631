/*
 * Shows a single tool window containing a WebBrowser next to a control, to preview either a URL or
 * HTML text. GetInst reuses the window when it belongs to the same form. Otherwise it closes the
 * old window and creates a new zero-size one at the control's center. SetSizeAndPosition then
 * animates the window out to the side of the control with the most free screen space.
 * HidePreview(delay) starts a timer whose Elapsed handler closes the window on its UI thread, and
 * any Show call in the meantime stops that pending hide.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;

namespace Sentinel
{
    public partial class PreviewForm : Form
    {

        public PreviewForm()
        {
            InitializeComponent();
        }
 
        private static Object synchRoot = new Object();
        /// <summary>
        /// Set to null by HidePreview and by FormClosing; all access through these static methods
        /// takes synchRoot.
        /// </summary>
        public static PreviewForm instance = null;
        private static System.Timers.Timer hideDelay = null;

        private static PreviewForm GetInst(Control parent)
        {
            lock (synchRoot)
            {
                // if the PreviewForm belongs to a different control (usually being from a different form-instance) we hide it, so we can open
                // it on that acual control
                if (instance != null && instance.Owner != parent.FindForm())
                    HidePreview();

                if (instance == null)
                {
                    instance = new PreviewForm();

                    instance.Owner = parent.FindForm();

                    // The window starts at zero size on the control's center, so the transition in
                    // SetSizeAndPosition grows it outward from there.
                    instance.Visible = false;
                    instance.Width = 0;
                    instance.Height = 0;
                    Point p = GetCenter(parent);
                    instance.Location = new Point(p.X, p.Y);
                    instance.Left = p.X;
                    instance.Top = p.Y;
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the control's midpoint in screen coordinates, or the primary screen's
        /// working-area center when the control is null.
        /// </summary>
        private static Point GetCenter(Control control)
        {
            if (control != null)
            {
                Point topLeft = control.PointToScreen(new Point(0, 0));
                Point bottomRight = control.PointToScreen(new Point(control.Width, control.Height));
                return new Point((topLeft.X + bottomRight.X) / 2, (topLeft.Y + bottomRight.Y) / 2);
            }
            else
            {
                Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
                return new Point((workingArea.Left + workingArea.Right) / 2, (workingArea.Top + workingArea.Bottom) / 2);
            }
        }

        private void SetSizeAndPosition(Control parent, Size? prefSize)
        {
            // If either argument is null the window is not resized and stays at zero size.
            if (parent != null && prefSize != null)
            {
                int hPos = 0;
                int vPos = 0;
                int hSize = 0;
                int vSize = 0;
                Screen screen = Screen.FromControl(parent);
                Point topLeft = parent.PointToScreen(new Point(0, 0));

                // begge værdier er afhængige af 'FindForm'
                topLeft.Offset(new Point(-4, -30));  

                Point bottomRight = parent.PointToScreen(new Point(parent.Width, parent.Height));

                // begge værdier er afhængige af 'FindForm'
                bottomRight.Offset(new Point(-4, -30));  

                int hFreeLeft = topLeft.X - screen.WorkingArea.Left;
                int hFreeRight = screen.WorkingArea.Right - bottomRight.X;
                int hFree = Math.Max(hFreeLeft, hFreeRight);

                int vFreeTop = topLeft.Y - screen.WorkingArea.Top;
                int vFreeBottom = screen.WorkingArea.Bottom - bottomRight.Y;
                int vFree = Math.Max(vFreeTop, vFreeBottom);


                // Each value is the percentage of the preferred size that the free space could
                // hold. Example: with a preferred size of 400x300, hFree 200 and vFree 600 give
                // hCover 50 and vCover 200, so the window goes above or below the control at
                // 400x300.
                int hCover = hFree * 100 / prefSize.Value.Width;
                int vCover = vFree * 100 / prefSize.Value.Height;
                if (hCover < vCover)
                {
                    // vertical Sizing wins
                    int width = Math.Min(screen.WorkingArea.Width, prefSize.Value.Width);
                    int height = Math.Min(vFree, prefSize.Value.Height);
                    // Pulls the window left when needed so its right edge stays inside the working
                    // area.
                    hPos = Math.Min(topLeft.X, screen.WorkingArea.Right - width);
                    // Places the window in whichever gap is larger, above or below the control,
                    // and never overlapping it.
                    if (vFreeTop > vFreeBottom)
                        vPos = topLeft.Y - height;
                    else
                        vPos = bottomRight.Y;
                    vSize = height;
                    hSize = width;
                }
                else
                {
                    // horizontal Sizing wins
                    int width = Math.Min(hFree, prefSize.Value.Width);
                    int height = Math.Min(screen.WorkingArea.Height, prefSize.Value.Height);
                    // Pulls the window up when needed so its bottom edge stays inside the working
                    // area.
                    vPos = Math.Min(topLeft.Y, screen.WorkingArea.Bottom - height);
                    if (hFreeLeft > hFreeRight)
                        hPos = topLeft.X - width;
                    else
                        hPos = bottomRight.X;

                    vSize = height;
                    hSize = width;
                }
                // Animates all four bounds over 500 ms instead of setting them at once.
                Transitions.Transition transition = new Transitions.Transition(new Transitions.TransitionType_EaseInEaseOut(500));
                transition.add(this, "Left", hPos);
                transition.add(this, "Width", hSize);
                transition.add(this, "Top", vPos);
                transition.add(this, "Height", vSize);
                transition.run();
            }
        }

        public static void ShowUrl(Uri uri, Control parent, Size? prefSize)
        {
            lock (synchRoot)
            {
                // Cancels a pending delayed hide so it cannot close the window that is about to be
                // shown.
                StopHideTimer();
                PreviewForm inst = GetInst(parent);
                // instance and inst refer to the same object, because GetInst stores and returns
                // the field.
                instance.Visible = true;
                instance.SetSizeAndPosition(parent, prefSize);

                inst.Browser.Url = uri;
            }
        }

        public static void ShowHtml(string html, Control parent, Size? prefSize)
        {
            lock (synchRoot)
            {
                StopHideTimer();
                PreviewForm inst = GetInst(parent);
                instance.Visible = true;
                instance.SetSizeAndPosition(parent, prefSize);

                inst.Browser.DocumentText = html;
            }
        }

        public static void HidePreview(int delay)
        {
            StartHideTimer(delay);
        }

        private static void StopHideTimer()
        {
            lock (synchRoot)
            {
                if (hideDelay != null)
                    hideDelay.Stop();
            }
        }
        private static void StartHideTimer(int delay)
        {
            lock (synchRoot)
            {
                if (hideDelay == null)
                {
                    hideDelay = new System.Timers.Timer();
                    hideDelay.Elapsed += new ElapsedEventHandler(hideTimerElapsed);
                }
                // Interval is in milliseconds and must be greater than zero; a single timer is
                // created and then reused with each new delay.
                hideDelay.Interval = delay;
                hideDelay.Start();
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread; stopping the timer makes it fire once per StartHideTimer
        /// call.
        /// </summary>
        static private void hideTimerElapsed(object source, ElapsedEventArgs e)
        {
            hideDelay.Stop();
            PreviewForm.HidePreview();
        }

        public static void HidePreview()
        {
            lock (synchRoot)
            {
                // Keeps a local reference, because the field is cleared below before the queued
                // Close runs.
                Form currentInstance = instance;
                if (currentInstance != null)
                {
                    System.Action action = delegate
                    {
                        currentInstance.Close();
                    };
                    // BeginInvoke queues Close on the form's UI thread and returns immediately,
                    // which lets it be called from the timer thread.
                    instance.BeginInvoke(action);
                }
                instance = null;
            }
        }

        private void PreviewForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            lock (synchRoot)
            {
                // Clears the field only when it still points at this form, so an older window
                // closing late does not clear a newer one.
                if (instance == this)
                {
                    instance = null;
                }
            }
        }
    }
}
