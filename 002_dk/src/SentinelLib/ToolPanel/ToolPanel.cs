using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using global::dk.dalvilix.GUI;
using global::dk.dalvilix.sentinel.Models.SentinelSchema.Runtime;

namespace SentinelLib.ToolPanel
{
	/// <summary>
	/// The small top-most window listing the tools of the current user's projects, at the middle
	/// of the screen's left or right edge. It runs on its own GUI thread and is shown only while
	/// it holds tools.
	/// </summary>
	public class ToolPanel : IDisposable
	{
		GuiExecuterThread thread;
		Form form;
		FlowLayoutPanel list;
		List<RuntimeTool> tools = new List<RuntimeTool>();
		bool showLeft = true;

		public ToolPanel()
		{
			thread = GuiExecuterThread.StartSync(ge =>
			{
				// A background thread does not keep the process alive.
				ge.TheThread.IsBackground = true;
				form = new Form { Text = "Sentinel", FormBorderStyle = FormBorderStyle.FixedToolWindow, ShowInTaskbar = false, TopMost = true,
					StartPosition = FormStartPosition.Manual, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
				list = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
				form.Controls.Add(list);
				// The form grows to its tools' texts after they are placed; placed again once its size is set.
				form.SizeChanged += (s, e) => DoInToolThread(Place);
			});
		}

		public bool ShowLeft
		{
			set { showLeft = value; DoInToolThread(Place); }
		}

		/// <summary>The tools now on the panel (a copy).</summary>
		public IEnumerable Tools
		{
			get { lock (tools) return tools.ToArray(); }
		}

		public void AddTool(RuntimeTool tool)
		{
			lock (tools) tools.Add(tool);
			DoInToolThread(() => { list.Controls.Add(tool); Place(); });
		}

		/// <summary>Removes and disposes every tool of that name.</summary>
		public void RemoveTool(string name)
		{
			RuntimeTool[] gone;
			lock (tools)
			{
				gone = tools.Where(t => t.Name == name).ToArray();
				tools.RemoveAll(t => t.Name == name);
			}
			DoInToolThread(() =>
			{
				foreach (RuntimeTool t in gone) { list.Controls.Remove(t); t.Dispose(); }
				Place();
			});
		}

		/// <summary>Queues a on the panel's thread; actions run in the order given.</summary>
		public void DoInToolThread(Action a)
		{
			thread.AsyncExec(a, true);
		}

		void Place()
		{
			Rectangle wa = Screen.PrimaryScreen.WorkingArea;
			form.Location = new Point(showLeft ? wa.Left : wa.Right - form.Width, wa.Top + (wa.Height - form.Height) / 2);
			form.Visible = list.Controls.Count > 0;
		}

		public void Dispose()
		{
			thread.SyncExec(() => form.Dispose());
			thread.Stop();
		}
	}
}
