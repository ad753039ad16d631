using System;
using System.Threading;
using System.Diagnostics;
using System.ServiceProcess;

using Sentinel;

namespace UpdateClientService
{
	/// <summary>
	/// Class som inizialisere og ændre på service tilstanden
	/// </summary>
	public class ClientService : ServiceBase
	{
		private Thread updaterThread = null;
		private System.ComponentModel.IContainer components;
		private System.Diagnostics.EventLog eventLog;

		/// <summary>
		/// Constructor
		/// </summary>
		public ClientService()
		{
			InitializeComponent();
		}
      
		protected override void OnStart(string[] args)
		{
			// starter tråden
			SentinelUpdater updater = SentinelUpdater.getInstance();
			// start() sets up the file watcher and returns; updates are then handled in the
			// watcher's event callbacks, not on this thread.
			updaterThread = new Thread(new ThreadStart(updater.start));
			updaterThread.Start();
		}
      
		/// <summary>
		/// kaldes når servicen stopper.
		/// </summary>
		protected override void OnStop()
		{
			try
			{
				// Null when OnStart never ran; then there is no updater to shut down.
				if (this.updaterThread != null)
				{
					// vent på at tråden afslutter
					this.updaterThread.Join();
					// kald servers shutdown metode
					SentinelUpdater.getInstance().shutdown();
				}
			}
			catch (System.Exception ex)
			{
				// Logged to the Application event log, so a failing stop does not propagate out of
				// OnStop.
				this.eventLog.WriteEntry("Sentinel Client UpdateService OnStop exception: " + ex.ToString());
			}

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null)) 
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.eventLog = new System.Diagnostics.EventLog();
			((System.ComponentModel.ISupportInitialize)(this.eventLog)).BeginInit();
			// 
			// eventLog
			// 
			this.eventLog.Log = "Application";
			this.eventLog.Source = "SentinelClient";
			// 
			// ClientService
			// 
			this.ServiceName = "SentinelUpdater";
			((System.ComponentModel.ISupportInitialize)(this.eventLog)).EndInit();

		}
		#endregion
	}
}
