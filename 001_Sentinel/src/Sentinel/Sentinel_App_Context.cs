/*
 * Runs a Windows Forms tray application that shows the client's state as a notification-area icon.
 * The constructor loads four icons from the assembly's folder and builds inverted copies of them.
 * It then sets up the right-click menu and timers and hands itself to the Client singleton through
 * Start. Once the client reports a successful start, a keep-alive timer polls the client every
 * five seconds and maps each status code to one of the four icon states, reconnecting on a broken
 * pipe. The shown icon is tracked in currentIcon and currentIconInv, which SwitchIcon updates
 * under a lock on the instance because timer callbacks and other callers can change it
 * concurrently.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using dk.dalvilix.Status;

namespace Sentinel
{
    public enum SentinelIcon { normal, warning, error, turnedoff};

    /// <summary>
    /// Callbacks the client side can use; the constructor passes this context to Client.Start.
    /// </summary>
    public interface ISentinelAppContext
    {
        void ClientStarted(bool status);
        void StartExit();
        void InvertIcon();
        void SwitchIcon(bool inv);
        void SwitchIcon(SentinelIcon icon);
        void SwitchIcon(SentinelIcon icon, bool inv);
        void StartBlink();
        void StopBlink();
        void ShowBalloonTip(int timeout, string title, string text, ToolTipIcon icon, EventHandler onClick);
    }

    class SentinelApplicationContext : ApplicationContext, ISentinelAppContext
    {
        private NotifyIcon ni;
        /// <summary>
        /// Four icons loaded from disk; the inv_ fields below hold colour-inverted copies, made
        /// once in the constructor and used for blinking.
        /// </summary>
        private Icon iconLoggedIn;
        private Icon iconNo;
        private Icon iconWarning;
        private Icon iconTurnedOff;
        private Icon inv_iconLoggedIn;
        private Icon inv_iconNo;
        private Icon inv_iconWarning;
        private Icon inv_iconTurnedOff;
        /// <summary>
        /// Created lazily in ClientStarted, so it stays null until the first successful start,
        /// which is why OnApplicationExit checks it for null.
        /// </summary>
        private System.Timers.Timer keepAliveTimer;
        private System.Timers.Timer exitTimer;
        System.Timers.Timer blinkTimer;

        /// <summary>
        /// Last applied icon state; only SwitchIcon writes these, and only when ni exists.
        /// </summary>
        private SentinelIcon currentIcon;
        private bool currentIconInv;

        /// <summary>
        /// Kept so the next ShowBalloonTip can detach it, leaving at most one click handler on the
        /// balloon.
        /// </summary>
        private EventHandler lastOnClick;

        public SentinelApplicationContext()
        {
            // Handle the ApplicationExit event to know when
            // the application is exiting.
            Application.ApplicationExit += OnApplicationExit;

            // Initialize the NotifyIcon object.
            ni = new NotifyIcon();

            // Icon files are resolved against the executing assembly's folder, not the working
            // directory; a missing file makes the Icon constructor throw and construction stops.
            string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            iconLoggedIn = new Icon(dir + "\\ClientLoggedIn.ico");
            iconNo = new Icon(dir + "\\ClientNo.ico");
            iconWarning = new Icon(dir + "\\ClientWarning.ico");
            iconTurnedOff = new Icon(dir + "\\ClientTurnedOff.ico");

            // Inverting here once avoids repeating the per-pixel loop of createInvertedIcon on
            // every blink tick.
            inv_iconLoggedIn = createInvertedIcon(iconLoggedIn);
            inv_iconNo = createInvertedIcon(iconNo);
            inv_iconWarning = createInvertedIcon(iconWarning);
            inv_iconTurnedOff = createInvertedIcon(iconTurnedOff);

            // The ContextMenu property sets the menu that will
            // appear when the systray icon is right clicked.
            ContextMenu cm = new ContextMenu();
            MenuItem miExit = new MenuItem("Afslut", OnExit);
            MenuItem miAdmin = new MenuItem("Administrer", OnAdministrer);
            MenuItem miStatus = new MenuItem("Status", OnStatus);
            MenuItem miVersion = new MenuItem("Version", OnVersion);
            MenuItem miSupport = new MenuItem("Support", OnSupport);

            cm.MenuItems.Add(miAdmin);
            cm.MenuItems.Add(miSupport);
            cm.MenuItems.Add(miStatus);
            cm.MenuItems.Add(miVersion);
            cm.MenuItems.Add("-");
            cm.MenuItems.Add(miExit);

            ni.ContextMenu = cm;

            // Shows the error state until ClientStarted reports success; currentIconInv is still
            // false at this point.
            SwitchIcon(SentinelIcon.error);

            // The Text property sets the text that will be displayed,
            // in a tooltip, when the mouse hovers over the systray icon.
            ni.Visible = true;
            ni.Text = "Sentinel Klient";
            

            //event
            ni.DoubleClick += OnDblClick;
            

            // Each one-second tick flips the inversion, so one full blink cycle takes two seconds;
            // Elapsed runs on a pool thread, hence the locking in SwitchIcon.
            blinkTimer = new System.Timers.Timer();
            blinkTimer.Interval = 1000;
            blinkTimer.Elapsed += OnBlinkTimerElapsed;

            exitTimer = new System.Timers.Timer();
            exitTimer.Elapsed += OnExitTimerElapsed;

            // Half-second delay between StartExit and the actual close.
            exitTimer.Interval = 500;

            // Comes last so exitTimer and blinkTimer already exist if the client calls back into
            // ClientStarted, StartExit or StartBlink.
            Client.getInstance().Start(this);
        }

        private void OnSupport(object sender, EventArgs e)
        {
            // A failure to open the page is swallowed, so the menu item then simply does nothing.
            try
            {
                Process.Start("https://www.helpdesk.example");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A false status changes nothing, so the icon stays and no polling starts. True cancels a
        /// pending exit and shows the warning icon until the first poll. It creates the keep-alive
        /// timer only once, so repeated calls never add a second poll.
        /// </summary>
        public void ClientStarted(bool status)
        {
            if (status)
            {
                exitTimer.Stop();

                SwitchIcon(SentinelIcon.warning);

                if (keepAliveTimer == null)
                {
                    keepAliveTimer = new System.Timers.Timer();
                    keepAliveTimer.Elapsed += OnKeepAliveTimerElapsed;
                    keepAliveTimer.Interval = 5000;
                    keepAliveTimer.Enabled = true;
                }
                   
            }

        }


         /// <summary>
         /// Inverts RGB but keeps alpha so transparent areas stay transparent; for example, ARGB
         /// (255, 200, 10, 0) becomes (255, 55, 245, 255).
         /// </summary>
         private static Icon createInvertedIcon(Icon icon)
         {
             Bitmap bmp = icon.ToBitmap();

            
             for (int i = 0; i < bmp.Width; i++)
             {
                 for (int j = 0; j < bmp.Height; j++)
                 {
                     Color c = bmp.GetPixel(i, j);
                     Color inv = Color.FromArgb(c.A, 255-c.R, 255-c.G, 255-c.B);
                     bmp.SetPixel(i, j, inv);
                        
                        
                 }
             }
             

             return Icon.FromHandle(bmp.GetHicon());
         }

        /// <summary>
        /// The timer is stopped on entry and restarted in finally, so a check longer than five
        /// seconds never overlaps the next tick, and an exception still rearms polling.
        /// </summary>
        private void OnKeepAliveTimerElapsed(Object source, System.Timers.ElapsedEventArgs e)
        {
            keepAliveTimer.Stop();
            try
            {

                Client client = Client.getInstance();

                int status = client.checkClientStatus();
                
                if (status != (int)Client.ClientConnectionCheck.PAUSED)
                {
                    // Skipped while paused; the timer is passed along to the connection check.
                    client.checkConnectionToServer(keepAliveTimer);
                }

                // First chain: turned off maps to turnedoff, OK maps to normal, and service not
                // running maps to warning; any code matched by neither chain leaves the icon
                // unchanged.
                if (status == (int)Client.ClientConnectionCheck.ALL_IS_WELL_TURNED_OFF)
                {
                   
                    SwitchIcon(SentinelIcon.turnedoff);
                }
                else if (status == (int)Client.ClientConnectionCheck.ALL_IS_WELL_OK_FILE)
                {
                    SwitchIcon(SentinelIcon.normal);
                }
                else if (status == (int)Client.ClientConnectionCheck.SERVICE_NOT_RUNNING)
                {
                    SwitchIcon(SentinelIcon.warning);
                }

                // Separate chain for failure codes; on a broken pipe it reconnects, and if the
                // reconnect reports a newer version available it triggers the update.
                if (status == (int)Client.ClientConnectionCheck.ALL_IS_WELL_BROKEN_PIPE)
                {
                    SwitchIcon(SentinelIcon.error);

                    if (client.ReConnectToServer() == (int) Client.ErrorCodes.NEW_SENTINEL_AVAILABLE)
                    {
                        client.UpdateSentinel();
                    }
                }
                else if(status == (int)Client.ClientConnectionCheck.PING_NOT_OK)
                {
                    SwitchIcon(SentinelIcon.error);
                }
                else if (status == (int)Client.ClientConnectionCheck.PAUSED)
                {
                    SwitchIcon(SentinelIcon.error);
                }
            }
            finally
            {
               
                keepAliveTimer.Start();
            }
        }

        private void OnBlinkTimerElapsed(Object source, System.Timers.ElapsedEventArgs e)
        {
            InvertIcon();
        }

        /// <summary>
        /// Stops itself first so the close runs once, and hides the tray icon before asking the
        /// client to close, unlike the direct OnExit path.
        /// </summary>
        private void OnExitTimerElapsed(Object source, System.Timers.ElapsedEventArgs e)
        {
            exitTimer.Stop();
            if (ni != null)
            {
                ni.Visible = false;
            }
            Client.getInstance().gui_lukSentinel("", false);
        }

        private void OnExit(object sender, EventArgs e)
        {
            Client.getInstance().gui_lukSentinel("", false);
        }

        private void OnAdministrer(object sender, EventArgs e)
        {
            Client.getInstance().gui_admin();
        }

        private void OnStatus(object sender, EventArgs e)
        {
          
            string status = Client.getInstance().getStatusText();

            StatusPopup.ShowInformation("Status", status);
        }

         /// <summary>
         /// Stops polling before gui_shutdown so no tick runs against a shutting-down client, then
         /// removes the icon from the tray.
         /// </summary>
         void OnApplicationExit(object sender, EventArgs e)
         {
            if (keepAliveTimer != null)
            {
                keepAliveTimer.Stop();
            }

            Client.getInstance().gui_shutdown();

            if (ni != null)
            {
                ni.Visible = false;
                ni.Dispose();
            }
            

           
         }

         /// <summary>
         /// Same action as the Administrer menu entry.
         /// </summary>
         private void OnDblClick(object sender, EventArgs e)
         {
            Client.getInstance().gui_admin();
         }
                
    private void OnVersion(object sender, EventArgs e)
    {
        string version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

        StatusPopup.ShowInformation("Sentinel Klient Version", version.ToString());
    }


        #region ISentinelAppContext Members

    /// <summary>
    /// The close happens 500 ms later in OnExitTimerElapsed; a ClientStarted(true) within that
    /// window stops the timer and cancels it.
    /// </summary>
    public void StartExit()
    {
        exitTimer.Start();
    }

    /// <summary>
    /// Maps a state and inversion flag to a preloaded icon; the default branch returns the normal
    /// icon for values outside the enum.
    /// </summary>
    private Icon getIcon(SentinelIcon sentinelIcon, bool inv)
    {
        switch (sentinelIcon)
        {
            case SentinelIcon.normal:
                if (!inv) return iconLoggedIn;
                else return inv_iconLoggedIn;
            case SentinelIcon.warning:
                if (!inv) return iconWarning;
                else return inv_iconWarning;
            case SentinelIcon.error:
                if (!inv) return iconNo;
                else return inv_iconNo;
            case SentinelIcon.turnedoff:
                if (!inv) return iconTurnedOff;
                else return inv_iconTurnedOff;
            default:
                return iconLoggedIn;
        }
    }

    public void InvertIcon()
    {
        // Flips only the inverted flag and keeps the current state; the blink timer calls this
        // once per second. The lock keeps a state set meanwhile from being overwritten.
        lock (this)
            SwitchIcon(currentIcon, !currentIconInv);
    }

    /// <summary>
    /// Keeps the current state and sets only the inversion.
    /// </summary>
    public void SwitchIcon(bool inv)
    {
        SwitchIcon(currentIcon, inv);
    }
        /// <summary>
        /// Changes state but keeps the current inversion, so a state change during blinking doesn't
        /// disturb the blink phase.
        /// </summary>
        public void SwitchIcon(SentinelIcon sicon)
        {
            SwitchIcon(sicon, currentIconInv);
        }

    /// <summary>
    /// The lock is re-entrant, so InvertIcon can call here while holding it. The fields are updated
    /// only after the icon assignment succeeds, so they always match the shown icon; errors are
    /// swallowed and leave the state as it was.
    /// </summary>
    public void SwitchIcon(SentinelIcon sicon, bool inv)
    {
        lock (this)
        try
        {
            if (ni != null)
            {
                ni.Icon = getIcon(sicon, inv);
                currentIconInv = inv;
                currentIcon = sicon;
            }
        }
        catch { }
    }

        public void StartBlink()
        {
            blinkTimer.Start();
        }

        /// <summary>
        /// If the last tick left the icon inverted, it is flipped back so the icon rests in its
        /// normal colours.
        /// </summary>
        public void StopBlink()
        {
            blinkTimer.Stop();
            if (currentIconInv)
            {
                InvertIcon();
            }
        }

        /// <summary>
        /// Replaces any earlier click handler with onClick; passing null just clears it. Nothing
        /// happens when ni is null.
        /// </summary>
        public void ShowBalloonTip(int timeout, string title, string text, System.Windows.Forms.ToolTipIcon icon, System.EventHandler onClick)
        {
            if (ni != null)
            {
                if (lastOnClick != null)
                {
                    ni.BalloonTipClicked -= lastOnClick;
                }
                lastOnClick = onClick;
                if (lastOnClick != null)
                {
                    ni.BalloonTipClicked += lastOnClick;
                }
                ni.ShowBalloonTip(timeout, title, text, icon);
            }
        }

        #endregion

    }
}
