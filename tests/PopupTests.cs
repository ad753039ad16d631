/*
 * Tests the popup UI. StatusPopup toasts are found among the open forms by title and visibility. A
 * PopupControl receives a project holding a KOL data record and patient stamdata. It is either
 * shown as a questionnaire that is filled in and sent, or generated as a preview and rendered to
 * HTML. The callbacks given to showProject and GeneratePopup capture the answer XML and the close
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using dk.dalvilix.Job;
using dk.dalvilix.Popup;
using dk.dalvilix.Status;
using Xunit;

namespace Sentinel.Tests
{
    public class PopupTests
    {
        /// <summary>
        /// The record carries DB_Id, Besvaret 0 and FEV1 "2,1" with a comma decimal, and Stamdata
        /// adds one CPR.
        /// </summary>
        const string Project = "<Project><SentinelProject><ProjectDefinition><ProjectVisibleName>KOL kontrol</ProjectVisibleName></ProjectDefinition></SentinelProject>"
            + "<ProjectData><ProjectAnswer><DataRecords><DataRecord><TableName>KOL</TableName><DataElements>"
            + "<DataElement><FieldName>DB_Id</FieldName><StringValue>db1</StringValue></DataElement>"
            + "<DataElement><FieldName>Besvaret</FieldName><IntValue>0</IntValue></DataElement>"
            + "<DataElement><FieldName>FEV1</FieldName><StringValue>2,1</StringValue></DataElement>"
            + "</DataElements></DataRecord></DataRecords></ProjectAnswer>"
            + "<Stamdata><DataRecords><DataRecord><DataElements><DataElement><FieldName>Cpr</FieldName><StringValue>0101010000</StringValue></DataElement></DataElements></DataRecord></DataRecords></Stamdata>"
            + "</ProjectData></Project>";

        static XmlNode ProjectNode()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Project);
            return doc.DocumentElement;
        }

        /// <summary>
        /// Polls every 50 ms, up to 100 times (about 5 s), until a visible form with the title is
        /// present or absent as asked. It returns that form, or null when absence was wanted, and
        /// otherwise throws with the title as message.
        /// </summary>
        static Form WaitForToast(string header, bool present)
        {
            for(int i = 0; i < 100; i++)
            {
                // ToList takes a snapshot of OpenForms before searching it.
                Form f = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(x => x.Text == header && x.Visible);
                if((f != null) == present) return f;
                Thread.Sleep(50);
            }
            throw new TimeoutException(header);
        }

        [Fact]
        public void StatusPopupHidesAfterItsTimeoutAndAClickRunsItsHandler()
        {
            // With a timeout of 1 the toast must appear and then hide without any input.
            StatusPopup.ShowInformation("timeout", "", 1);
            WaitForToast("timeout", true);
            WaitForToast("timeout", false);

            ManualResetEventSlim clicked = new ManualResetEventSlim();
            StatusPopup.ShowError("click", "tekst", 0, (s, e) => clicked.Set());
            Form toast = WaitForToast("click", true);
            // OnClick is protected on Control, so it is reached by reflection and run through
            // Invoke on the toast's own thread, which raises the handler given to ShowError.
            MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
            toast.Invoke(new Action(() => onClick.Invoke(toast, new object[] { EventArgs.Empty })));
            Assert.True(clicked.Wait(5000));
            WaitForToast("click", false);
        }

        [Fact]
        public void AFilledAndSentQuestionnaireHandsOnTheAnswerAndClosingIsReported()
        {
            string answer = null;
            bool closed = false;
            PopupControl popup = new PopupControl(null);
            // The send callback stores the answer XML and returns a completed result of 0, and the
            // close callback sets closed.
            popup.showProject(ProjectNode(), (p, xml) => { answer = xml; return new ConstantAsyncRes<int>(0); }, p => closed = true);
            Assert.True(popup.Activate());
            Form form = popup.GetMainForm();
            // Fields are found by FieldName, here FEV1, and the Send button by its name.
            form.Controls.Find("FEV1", false)[0].Text = "3,4";
            ((Button)form.Controls.Find("Send", false)[0]).PerformClick();

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(answer);
            // The answer must be an Update whose DataRecord has the new FEV1, Besvaret set to 1,
            // and DB_Id under WhereElements as the row key.
            XmlNode rec = doc.SelectSingleNode("Update/DataRecord");
            Assert.Equal("3,4", dk.dalvilix.Util.ComUtil.FieldValue(rec, "FEV1", ""));
            Assert.Equal(1, dk.dalvilix.Util.ComUtil.FieldValue(rec, "Besvaret", 0));
            Assert.Equal("db1", rec.SelectSingleNode("WhereElements/DataElement[FieldName='DB_Id']/StringValue").InnerText);
            Assert.True(closed);
            // After sending, the close callback has run and Activate now returns false.
            Assert.False(popup.Activate());
        }

        [Fact]
        public void RenderHtmlOfAGeneratedPreviewHoldsTheRecordsFields()
        {
            PopupControl popup = new PopupControl(null);
            popup.GeneratePopup(ProjectNode(), (p, xml) => new ConstantAsyncRes<int>(0), p => { }, true, true);
            string html = PopupControl.RenderHtml(new List<PopupControl> { popup });
            Assert.Contains("KOL kontrol", html);
            Assert.Contains("0101010000", html);
            Assert.Contains("<td>FEV1</td><td>2,1</td>", html);
            // The preview is expected to have no Send button.
            Assert.Empty(popup.GetMainForm().Controls.Find("Send", false));
            popup.Quit();
        }
    }
}
