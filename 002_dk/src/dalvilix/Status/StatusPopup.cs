using System;
using System.Drawing;
using System.Windows.Forms;
using dk.dalvilix.GUI;

namespace dk.dalvilix.Status
{
	/// <summary>
	/// One topmost toast at a time, beside the anchor control or at the bottom right of the working
	/// area (near the tray). It lives on its own GUI thread, so any thread may call. It hides itself
	/// after its timeout in seconds (0 or less: stays until clicked or hidden); a click hides it and
	/// runs the handler on that thread.
	/// </summary>
	public static class StatusPopup
	{
		const int DefaultSeconds = 10;
		static readonly object sync = new object();
		static GuiExecuterThread gui;
		static Form current;

		/// <summary>
		/// Application.Exit closes every form, this thread's invoke form too, from the thread that calls it, and
		/// under Mono this loop then never ends: Application.ApplicationExit (the tray icon's cleanup) stays away
		/// and the icon's finalizer stalls the process's end for 40 s. Told of that close, the loop ends itself, and
		/// Exit waits (at most a second) until it has: Exit then destroys the invoke form's window, and a quit sent
		/// to it later is dropped once that window is gone.
		/// </summary>
		class Ender : IGuiExecuterCallback
		{
			readonly GuiExecuterThread gui;
			public Ender(GuiExecuterThread gui) { this.gui = gui; }
			public void closing() { gui.BeginInvoke(new Action(gui.ExitLoop)).AsyncWaitHandle.WaitOne(1000); }
		}

		class Toast : Form
		{
			protected override bool ShowWithoutActivation { get { return true; } }
		}

		public static void ShowInformation(string header) { ShowInformation(header, ""); }
		public static void ShowInformation(string header, string text) { ShowInformation(header, text, DefaultSeconds, null); }
		public static void ShowInformation(string header, string text, int seconds) { ShowInformation(header, text, seconds, null); }
		public static void ShowInformation(string header, string text, int seconds, EventHandler click)
		{
			ShowStatus(header, text, click, SystemColors.Info, Color.Empty, Color.Empty, Color.Empty, seconds, false, null);
		}

		/// <summary>
		/// Help text beside the anchor; stays until hidden.
		/// </summary>
		public static void ShowInformation(string text, Control anchor)
		{
			ShowStatus("", text, null, SystemColors.Info, Color.Empty, Color.Empty, Color.Empty, -1, false, anchor);
		}

		public static void ShowError(string header, string text) { ShowError(header, text, DefaultSeconds, null); }
		public static void ShowError(string header, string text, int seconds) { ShowError(header, text, seconds, null); }
		public static void ShowError(string header, string text, int seconds, EventHandler click)
		{
			ShowStatus(header, text, click, Color.MistyRose, Color.Empty, Color.Empty, Color.Empty, seconds, false, null);
		}

		/// <param name="flag">handed on to ShowStatus, which does not use it</param>
		public static void ShowWarning(string header, string text, int seconds, EventHandler click, bool flag)
		{
			ShowStatus(header, text, click, Color.Moccasin, Color.Empty, Color.Empty, Color.Empty, seconds, flag, null);
		}

		/// <summary>
		/// Empty colours keep the defaults. The header is the first, bold line.
		/// </summary>
		/// <param name="flag">not used</param>
		public static void ShowStatus(string header, string text, EventHandler click, Color back, Color fore, Color headerBack, Color headerFore, int seconds, bool flag, Control anchor)
		{
			// The anchor belongs to the caller's thread, so its place is read here.
			Point? at = anchor == null ? (Point?)null : anchor.PointToScreen(new Point(anchor.Width + 4, 0));
			lock(sync) if(gui == null) gui = GuiExecuterThread.StartSync(g =>
			{
				// A visible invoke form refuses to close and would stop Application.Exit; a background
				// thread does not keep the process alive.
				g.TheThread.IsBackground = true;
				g.BeginInvoke(new Action(() => g.Enabled = false));
				g.setCallback(new Ender(g));
			});
			gui.AsyncExec(() =>
			{
				Hide();
				Form f = current = new Toast { FormBorderStyle = FormBorderStyle.None, TopMost = true, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Text = header, Padding = new Padding(8) };
				Label h = new Label { Text = header, Dock = DockStyle.Top, Font = new Font(f.Font, FontStyle.Bold), Visible = !string.IsNullOrEmpty(header) };
				Label t = new Label { Text = text, Dock = DockStyle.Fill };
				Size size = TextRenderer.MeasureText(text, t.Font, new Size(400, 0), TextFormatFlags.WordBreak);
				f.ClientSize = new Size(Math.Max(size.Width, 200) + 16, Math.Min(size.Height, 600) + 16 + (h.Visible ? h.Height : 0));
				if(!back.IsEmpty) f.BackColor = back;
				if(!fore.IsEmpty) f.ForeColor = fore;
				if(!headerBack.IsEmpty) h.BackColor = headerBack;
				if(!headerFore.IsEmpty) h.ForeColor = headerFore;
				f.Controls.Add(t);
				f.Controls.Add(h);
				EventHandler clicked = (s, e) => { if(current == f) Hide(); if(click != null) click(s, e); };
				f.Click += clicked;
				h.Click += clicked;
				t.Click += clicked;
				Rectangle wa = Screen.PrimaryScreen.WorkingArea;
				f.Location = at ?? new Point(wa.Right - f.Width - 8, wa.Bottom - f.Height - 8);
				if(seconds > 0)
				{
					Timer timer = new Timer { Interval = seconds * 1000 };
					timer.Tick += (s, e) => { timer.Dispose(); if(current == f) Hide(); };
					timer.Start();
				}
				f.Show();
			});
		}

		public static void HideStatus()
		{
			lock(sync) if(gui == null) return;
			gui.AsyncExec(Hide);
		}

		static void Hide()
		{
			if(current != null) current.Close();
			current = null;
		}
	}
}
