using System.Windows.Forms;
using SentinelLib.ToolPanel;

namespace dk.dalvilix.sentinel.Models.SentinelSchema.Runtime
{
	/// <summary>
	/// A tool on the tool panel: a label showing its name, the user and the patient it was last
	/// told of ("-" for none). Tell it only on the panel's thread (ToolPanel.DoInToolThread).
	/// </summary>
	public class RuntimeTool : Label, IUserAware, IPatientAware
	{
		string user, cpr;

		public RuntimeTool(string name)
		{
			Name = name;
			AutoSize = true;
			ShowState();
		}

		public void UserChanged(string ydernr, string initialer)
		{
			user = ydernr == null ? null : (ydernr + " " + initialer).Trim();
			ShowState();
		}

		public void PatientChanged(string cpr)
		{
			this.cpr = cpr;
			ShowState();
		}

		void ShowState()
		{
			Text = Name + ": " + (string.IsNullOrEmpty(user) ? "-" : user) + " / " + (string.IsNullOrEmpty(cpr) ? "-" : cpr);
		}
	}
}
