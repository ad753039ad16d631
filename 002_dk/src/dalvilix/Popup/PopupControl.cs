using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using dk.dalvilix.Job;
using dk.dalvilix.Util;

namespace dk.dalvilix.Popup
{
	public delegate IAsyncRes<int> PopupSendAnswer(PopupControl popup, string xml);
	public delegate void PopupClosing(PopupControl popup);

	/// <summary>
	/// The questionnaire of a triggered project (&lt;Project&gt;&lt;SentinelProject/&gt;&lt;ProjectData/&gt;&lt;/Project&gt;):
	/// a window with the project's visible name, the patient (Stamdata) and one box per field of the
	/// answer record (ProjectData/ProjectAnswer/DataRecords/DataRecord). Send hands the answer to the
	/// send delegate as an Update command, built like an admin edit: the record with the entered
	/// values, Besvaret 1 for a new answer or Opdateret now for an edit, ProjektNavn removed, DB_Id
	/// and S_Id as WhereElements; then the window closes. Closing the window calls the closing delegate.
	/// </summary>
	public class PopupControl
	{
		static readonly string[] Keys = { "DB_Id", "S_Id", "Besvaret" };
		XmlNode record;
		bool isNew = true;
		Form form;
		string patient;
		readonly List<TextBox> boxes = new List<TextBox>();

		public PopupControl(IDictionary clientContext)
		{
		}

		public void showProject(XmlNode project, PopupSendAnswer send, PopupClosing closing)
		{
			showProject(project, send, closing, true);
		}

		public void showProject(XmlNode project, PopupSendAnswer send, PopupClosing closing, bool isNew)
		{
			this.isNew = isNew;
			GeneratePopup(project, send, closing, false, false);
			form.Show();
		}

		/// <summary>
		/// Builds the window without showing it.
		/// </summary>
		/// <param name="readOnly">lock all boxes</param>
		/// <param name="preview">leave out the Send button</param>
		public void GeneratePopup(XmlNode project, PopupSendAnswer send, PopupClosing closing, bool readOnly, bool preview)
		{
			record = XmlUtil.Node(project, "ProjectData/ProjectAnswer/DataRecords/DataRecord");
			XmlNode person = XmlUtil.Node(project, "ProjectData/Stamdata/DataRecords/DataRecord");
			patient = string.Join(" ", new[] { "Cpr", "Fornavn", "Efternavn" }.Select(f => ComUtil.FieldValue(person, f, "")));
			form = new Form { Text = project.Value("SentinelProject/ProjectDefinition/ProjectVisibleName", ""), FormBorderStyle = FormBorderStyle.FixedDialog };
			form.Controls.Add(new Label { Text = patient, Location = new Point(10, 10), AutoSize = true });
			int y = 10;
			foreach(XmlNode de in record == null ? new XmlNode[0] : record.SelectNodes("DataElements/DataElement").Cast<XmlNode>().ToArray())
			{
				y += 26;
				string name = XmlUtil.Value(de, "FieldName");
				XmlNode v = de.SelectSingleNode("*[local-name()!='FieldName']");
				form.Controls.Add(new Label { Text = name, Location = new Point(10, y + 3), Width = 150 });
				TextBox box = new TextBox { Name = name, Text = v == null ? "" : v.InnerText, Location = new Point(170, y), Width = 250, ReadOnly = readOnly || Keys.Contains(name) };
				boxes.Add(box);
				form.Controls.Add(box);
			}
			y += 36;
			if(!preview)
			{
				Button b = new Button { Name = "Send", Text = "Send", Location = new Point(170, y) };
				b.Click += (s, e) => { send(this, Answer()); form.Close(); };
				form.Controls.Add(b);
				y += 30;
			}
			form.ClientSize = new Size(440, y + 10);
			form.FormClosed += (s, e) => closing(this);
		}

		string Answer()
		{
			XmlDocument doc = ComUtil.makeSimpleCommand("Update");
			XmlElement rec = (XmlElement)doc.DocumentElement.AppendChildX(record);
			XmlNodeList des = rec.SelectNodes("DataElements/DataElement");
			for(int i = 0; i < boxes.Count; i++)
			{
				if(boxes[i].ReadOnly) continue;
				XmlNode v = des[i].SelectSingleNode("*[local-name()!='FieldName']") ?? des[i].AddE("StringValue");
				v.InnerText = boxes[i].Text;
			}
			ComUtil.RemoveField(rec, "ProjektNavn");
			if(isNew) ComUtil.setRecordValue(rec, "Besvaret", 1);
			else ComUtil.setRecordValue(rec, "Opdateret", DateTime.Now);
			ComUtil.MoveDataElementToWhereElements(rec, "DB_Id");
			ComUtil.MoveDataElementToWhereElements(rec, "S_Id");
			return doc.OuterXml;
		}

		/// <summary>
		/// Brings an open window forward; false when there is none.
		/// </summary>
		public bool Activate()
		{
			if(form == null || form.IsDisposed || !form.Visible) return false;
			// Activate alone raises nothing without a window manager (Mono on X).
			form.BringToFront();
			form.Activate();
			return true;
		}

		public Form GetMainForm()
		{
			return form;
		}

		public void Quit()
		{
			if(form == null) return;
			form.Close();
			form.Dispose();
		}

		/// <summary>
		/// The popups as one HTML page: name, patient and a table of the fields.
		/// </summary>
		public static string RenderHtml(List<PopupControl> popups)
		{
			StringBuilder html = new StringBuilder("<html><body>");
			foreach(PopupControl p in popups)
			{
				html.Append("<h3>").Append(WebUtility.HtmlEncode(p.form.Text)).Append("</h3><p>").Append(WebUtility.HtmlEncode(p.patient)).Append("</p><table>");
				foreach(TextBox box in p.boxes)
					html.Append("<tr><td>").Append(WebUtility.HtmlEncode(box.Name)).Append("</td><td>").Append(WebUtility.HtmlEncode(box.Text)).Append("</td></tr>");
				html.Append("</table>");
			}
			return html.Append("</body></html>").ToString();
		}
	}
}
