/*
 * Handles the events of the client administration form. The form lists waiting and subscribed
 * projects and lets the user subscribe to or drop projects and rules. It searches finished
 * projects and patient records (diagnoses, lab values, medicine, services) and previews selected
 * projects as popups. It also turns Sentinel on or off for the current ydernr. A static
 * `singleton`, guarded by `synchRoot`, lets static callbacks reach the open form. Previews rely on
 * `previewId` and the `previews` list. Two 500 ms one-shot timers delay preview checks and
 * rendering, so bursts of events collapse into one action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using dk.dalvilix.Util;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Collections;
using dk.dalvilix.sentinel.Models.SentinelSchema;
using System.Threading;
using dk.dalvilix.Popup;
using dk.dalvilix.Status;
using dk.dalvilix.GUI;
using dk.dalvilix.Job;
using System.Runtime.Remoting;
using dk.dalvilix.MessageBoxs;
using System.Drawing;

namespace Sentinel {
    public partial class ClientAdminstration : System.Windows.Forms.Form {

        private void LukBtn_Click(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Clears `singleton` under `synchRoot`. This is the same lock `regelTilmeldingAendret`
        /// takes before it checks `singleton`, so once this runs no rule refresh is queued for a
        /// closing form. The preview window is hidden and any generated preview popups are quit.
        /// </summary>
        void ClientAdminstration_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            lock (synchRoot) {
                singleton = null;
                PreviewForm.HidePreview();
                QuitPreviews();
            }
        }





        /// <summary>
        /// Saves the system settings with `update(false)` and tells the user the client restarts.
        /// It then calls `StartConnecting(true)` and closes the form. The save comes first, so the
        /// new connection uses the stored values.
        /// </summary>
        private void GemSysOplButton_Click(object sender, EventArgs e) {

            update(false);
            StatusPopup.ShowInformation("Gem og genstart", "System oplysninger gemt." + Environment.NewLine + "Klienten genstarter for at ændringerne får effekt!");

            Client.getInstance().StartConnecting(true);
            Close();
        }



        /// <summary>
        /// Sets each "possible" panel to half of the combined width of its pair. For example,
        /// widths of 300 and 500 give the possible panel 400. Only the rules panel is refreshed
        /// explicitly.
        /// </summary>
        private void ClientAdminstration_Resize(object sender, EventArgs e) {
            int w = MuligeProjekterPanel.Width + TilmeldteProjekterPanel.Width;
            MuligeProjekterPanel.Width = w / 2;
            w = MuligeReglerPanel.Width + TilmeldteReglerPanel.Width;
            MuligeReglerPanel.Width = w / 2;
            MuligeReglerPanel.Refresh();
        }



        /// <summary>
        /// For each selected waiting item, it looks up the stored database info by the project's
        /// table name in `SentinelProjectsWaiting`. It then builds a new document whose `Project`
        /// root holds copies of that info and the project, and passes the root to
        /// `dowaitingProject`.
        /// </summary>
        private void udfyldSelectedVenteProjekt() {
            ListView lv = VenteProjekterListView;

            foreach (ListViewItem lvitem in lv.SelectedItems) {
                XmlNode project = (XmlNode)lvitem.Tag;
                string projectname = XmlUtil.Value(project, "ProjectAnswer/DataRecords/DataRecord/TableName");

                XmlNode dbInfo = (XmlNode)this.SentinelProjectsWaiting[projectname];

                XmlDocument doc = new XmlDocument();
                XmlNode root = doc.CreateElement("Project");
                doc.AppendChild(root);
                // `ImportNode` copies the nodes into the new document. `AppendChild` rejects nodes
                // that belong to a different `XmlDocument`, so the copy is required.
                root.AppendChild(doc.ImportNode(dbInfo, true));
                root.AppendChild(doc.ImportNode(project, true));

                dowaitingProject(root);
            }
            // The items are removed in a second loop rather than inside the first. Removing an
            // item changes `SelectedItems` while it is being enumerated.
            foreach (ListViewItem lvitem in lv.SelectedItems) {
                lv.Items.Remove(lvitem);
            }
        }


        /// <summary>
        /// Sends each selected waiting project to the server for editing. The table name, DB_Id
        /// (default "") and S_Id (default -1) are taken from its DataRecord node. The items are
        /// then removed from the list, as in `udfyldSelectedVenteProjekt`.
        /// </summary>
        private void udfyldSelectedVenteProjektFraServer() {
            ListView lv = VenteProjekterListView;

            foreach (ListViewItem lvitem in lv.SelectedItems) {
                XmlNode project = XmlUtil.Node((XmlNode)lvitem.Tag, "ProjectAnswer/DataRecords/DataRecord");

                string tablename = XmlUtil.Value(project, "TableName");
                string db_id = ComUtil.FieldValue(project, "DB_Id", "");
                int s_id = ComUtil.FieldValue(project, "S_Id", -1);

                client.editTriggedProject(tablename,db_id, s_id);
            }
            foreach (ListViewItem lvitem in lv.SelectedItems) {
                lv.Items.Remove(lvitem);
            }
        }

        private void UdfyldButton_Click(object sender, EventArgs e) {
            udfyldSelectedVenteProjektFraServer();
        }


        /// <summary>
        /// Makes one unsubscribe call per selected project, using the `SentinelProjectType` stored
        /// in the item's `Tag` together with this form's ydernr and initials.
        /// </summary>
        private void FrameldProjekterButton_Click(object sender, EventArgs e) {
            foreach (ListViewItem lvi in TilmeldteProjecterListView.SelectedItems) {
                SentinelProjectType regel = lvi.Tag as SentinelProjectType;
                client.FrameldProjekt(regel.ProjectName, this.Ydernr, this.Initialer);
            }
        }




        /// <summary>
        /// Makes one subscribe call per selected possible project, with the same arguments as
        /// unsubscribing.
        /// </summary>
        private void TilmeldProjekterButton_Click(object sender, EventArgs e) {
            foreach (ListViewItem lvi in MuligeProjecterListView.SelectedItems) {
                SentinelProjectType regel = lvi.Tag as SentinelProjectType;
                client.TilmeldProjekt(regel.ProjectName, this.Ydernr, this.Initialer);
            }
        }

        /// <summary>
        /// Shared by both project list views through `sender`. It rebuilds the description box from
        /// scratch and appends each selected project's description followed by a separator line and
        /// a blank line.
        /// </summary>
        private void ProjecterListView_SelectedIndexChanged(object sender, EventArgs e) {
            ListView lv = (ListView)sender;
            ProjectDescriptionTextBox.Clear();
            foreach (ListViewItem lvi in lv.SelectedItems) {
                SentinelProjectType regel = lvi.Tag as SentinelProjectType;
                ProjectDescriptionTextBox.Text += regel.ProjectDescription + Environment.NewLine + "_________________________________________" + Environment.NewLine + Environment.NewLine;
            }
        }

        /// <summary>
        /// The first click on a list installs a `ListViewItemComparer` on column 0 ascending,
        /// whatever column was clicked. Later clicks on the same column flip the direction, and a
        /// click on another column keeps the direction. For example, column 2 ascending then a
        /// click on 2 gives descending; a following click on 3 sorts column 3 descending.
        /// </summary>
        private void ListView_ColumnClick(object sender, ColumnClickEventArgs e) {
            ListView lw = (ListView)sender;
            if (lw.ListViewItemSorter == null || !(lw.ListViewItemSorter is dk.dalvilix.Util.ListViewItemComparer)) {
                lw.ListViewItemSorter = new dk.dalvilix.Util.ListViewItemComparer(0);
                lw.Sorting = SortOrder.Ascending;
                lw.Sort();
            } else {
                dk.dalvilix.Util.ListViewItemComparer c = lw.ListViewItemSorter as dk.dalvilix.Util.ListViewItemComparer;
                if (c.Col == e.Column) {
                    c.Ascending = !c.Ascending;
                }
                c.Col = e.Column;
                lw.Sort();
            }
        }




        /// <summary>
        /// Double-clicking sends the selection to the server for editing, the same as the fill
        /// button.
        /// </summary>
        private void VenteProjekterListView_DoubleClick(object sender, EventArgs e) {
            udfyldSelectedVenteProjektFraServer();
        }

        /// <summary>
        /// Pressing Return does the same as a double-click.
        /// </summary>
        private void VenteProjekterListView_KeyUp(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) {
                udfyldSelectedVenteProjektFraServer();
            }
        }



        /// <summary>
        /// The mode is 0 when neither radio button is checked, 2 for `OverfoerselPrProjektButton`
        /// and 1 for `OverfoerselIntetButton`. The later test wins if both are checked. The mode is
        /// sent with the ydernr and initials.
        /// </summary>
        private void GemOverfoerselButton_Click(object sender, EventArgs e) {

            int selected = 0;

            if (this.OverfoerselPrProjektButton.Checked) selected = 2;
            if (this.OverfoerselIntetButton.Checked) selected = 1;

            client.setTransferMode(this.Ydernr, this.Initialer, selected);

        }






        private void PopupKodningsfejl_Click(object sender, EventArgs e) {
            PopupKodningsfejl.show(Ydernr, Initialer);
        }



        private void buttonCprNrSoeg_U_Click(object sender, EventArgs e)
        {
            Search_R();
        }

        /// <summary>
        /// Starts all five searches in turn with the same filters from the search tab. Each `get*`
        /// method marks its own list as searching before it issues its request.
        /// </summary>
        public void Search_R() {
            getFinishProjects();
            getDiagnoser();
            getPatientVaerdier();
            getMedicin();
            getYdelser();
        }

        /// <summary>
        /// The CPR filter is normalized only when the box has text; otherwise null is passed.
        /// Initials are passed only when "show only own" is checked. The deleted checkbox chooses
        /// between the disabled-projects query and the for-update query.
        /// </summary>
        private void getFinishProjects()
        {
            setUP_Searching();

            string pCprNr = null;
            if(textBoxCprNr_R.TextLength > 0) pCprNr = Cpr.normalizeCPR(textBoxCprNr_R.Text.Trim());

            string pPraksisIni = null;
            if (cbVisKunEgne_R.Checked) pPraksisIni = Initialer;


            if (cbSlettet_R.Checked)
            {
                client.GetProjectsDisabled(Ydernr, pPraksisIni, pCprNr);
            }
            else
            {
                client.GetProjectsForUpdate(Ydernr, pPraksisIni, pCprNr);
            }

         
        }

        /// <summary>
        /// Queries the "Diagnose" records with the same ydernr, initials and CPR filters as the
        /// project search, plus the deleted flag. This form is passed as the request owner. On
        /// success the result fills the list. On error, up to 10000 characters of the exception
        /// text are shown and `setUD(null)` is called.
        /// </summary>
        private void getDiagnoser() {
            setUD_Searching();

            string pYdernr = Ydernr;
            string pPraksisIni = cbVisKunEgne_R.Checked ? Initialer : null;
            string pCpr = textBoxCprNr_R.TextLength > 0 ? Cpr.normalizeCPR(textBoxCprNr_R.Text.Trim()) : null;
            bool inklSlettede = cbSlettet_R.Checked;

            Client.getInstance().GetPatientRecords("Diagnose", -1, "Opdateret", pYdernr, pPraksisIni, pCpr, inklSlettede, this).OnSuccess((s, r) => {
                setUD(r);
            }).OnError((s,ex)=> {
                StatusPopup.ShowError("FEJL I HENT DIAGNOSER",SafeSubString(ex.ToString(), 0, 10000));
                setUD(null);
            });
        }

        /// <summary>
        /// Queries "LaboratorieVaerdi" records using the same filters and error handling as
        /// `getDiagnoser`; results go to `setUL`.
        /// </summary>
        private void getPatientVaerdier() {
            setUL_Searching();

            string pYdernr = Ydernr;
            string pPraksisIni = cbVisKunEgne_R.Checked ? Initialer : null;
            string pCpr = textBoxCprNr_R.TextLength > 0 ? Cpr.normalizeCPR(textBoxCprNr_R.Text.Trim()) : null;

            bool inklSlettede = this.cbSlettet_R.Checked;

            Client.getInstance().GetPatientRecords("LaboratorieVaerdi", -1, "Opdateret", pYdernr, pPraksisIni, pCpr, inklSlettede, this).OnSuccess((s, r) => {
                setUL(r);
            }).OnError((s, ex) => {
                StatusPopup.ShowError("FEJL I HENT LABORATORIEVÆRDIER", SafeSubString(ex.ToString(), 0, 10000));
                setUL(null);
            });
        }

        /// <summary>
        /// Queries "Medicin" records using the same filters and error handling as `getDiagnoser`;
        /// results go to `setUM`.
        /// </summary>
        private void getMedicin() {
            setUM_Searching();

            string pYdernr = Ydernr;
            string pPraksisIni = cbVisKunEgne_R.Checked ? Initialer : null;
            string pCpr = textBoxCprNr_R.TextLength > 0 ? Cpr.normalizeCPR(textBoxCprNr_R.Text.Trim()) : null;

            bool inklSlettede = this.cbSlettet_R.Checked;

            Client.getInstance().GetPatientRecords("Medicin", -1, "Opdateret", pYdernr, pPraksisIni, pCpr, inklSlettede, this).OnSuccess((s, r) => {
                setUM(r);
            }).OnError((s, ex) => {
                StatusPopup.ShowError("FEJL I HENT MEDICIN", SafeSubString(ex.ToString(), 0, 10000));
                setUM(null);
            });


        }

        /// <summary>
        /// Queries "Ydelse" records using the same filters and error handling as `getDiagnoser`;
        /// results go to `setUY`.
        /// </summary>
        private void getYdelser() {
            setUY_Searching();

            string pYdernr = Ydernr;
            string pPraksisIni = cbVisKunEgne_R.Checked ? Initialer : null;
            string pCpr = textBoxCprNr_R.TextLength > 0 ? Cpr.normalizeCPR(textBoxCprNr_R.Text.Trim()) : null;

            bool inklSlettede = this.cbSlettet_R.Checked;

            Client.getInstance().GetPatientRecords("Ydelse", -1, "Opdateret", pYdernr, pPraksisIni, pCpr, inklSlettede, this).OnSuccess((s, r) => {
                setUY(r);
            }).OnError((s, ex) => {
                StatusPopup.ShowError("FEJL I HENT YDELSER", SafeSubString(ex.ToString(), 0, 10000));
                setUY(null);
            });

        }


        private void buttonLuk_U_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void buttonAendring_U_Click(object sender, EventArgs e)
        {
            udfyldSelectedUpdateProjekt();             
        }




        /// <summary>
        /// Does nothing while deleted projects are listed, which matches the edit button being
        /// disabled in `cbSlettet_CheckedChanged`. Unlike the waiting list, the edited items stay
        /// in this list.
        /// </summary>
        private void udfyldSelectedUpdateProjekt()
        {
            if (!cbSlettet_R.Checked) {
                foreach (ListViewItem lvitem in listViewUpdateProjects.SelectedItems) {


                    XmlNode project = XmlUtil.Node((XmlNode)lvitem.Tag, "ProjectAnswer/DataRecords/DataRecord");
                    string tablename = XmlUtil.Value(project, "TableName");
                    string db_id = ComUtil.FieldValue(project, "DB_Id", "");
                    int s_id = ComUtil.FieldValue(project, "S_Id", -1);
                    client.editTriggedProject(tablename, db_id, s_id);
                }
            }
        }

        private void buttonSletEllerGendan_U_Click(object sender, EventArgs e)
        {
            disableSelectedProject();
        }


        /// <summary>
        /// Passes the DataRecord node of each selected update project to `doDisableProject` and
        /// removes its list item.
        /// </summary>
        private void disableSelectedProject() {
            var lv = listViewUpdateProjects;
            foreach (ListViewItem lvitem in lv.SelectedItems) {


                XmlNode project = ((XmlNode)lvitem.Tag).SelectSingleNode("ProjectAnswer/DataRecords/DataRecord");
                doDisableProject(project);

                lv.Items.Remove(lvitem);
            }
        }

        /// <summary>
        /// The button reads "&amp;Gendan" while deleted projects are shown and "&amp;Slet"
        /// otherwise; the `&amp;` marks the accelerator key. Editing is available only for projects
        /// that are not deleted.
        /// </summary>
        private void cbSlettet_CheckedChanged(object sender, EventArgs e)
        {
            if (cbSlettet_R.Checked)
            {
                buttonSletEllerGendan_U.Text = "&Gendan";
            }
            else
            {
                buttonSletEllerGendan_U.Text = "&Slet";
            }

            buttonAendring_U.Enabled = !cbSlettet_R.Checked;
        }

        /// <summary>
        /// Disables the waiting list and asks `getWaitingProjects` to load it again with the new
        /// filter.
        /// </summary>
        private void cbVisKunEgne_U_CheckedChanged(object sender, EventArgs e)
        {
            VenteProjekterListView.Enabled = false;
            getWaitingProjects(Ydernr, Initialer, true);
        }

        private void ClientAdminstration_Load(object sender, EventArgs e) {

        }

        private void listViewUpdateProjects_DoubleClick(object sender, EventArgs e)
        {
            udfyldSelectedUpdateProjekt();
        }

        private void listViewUpdateProjects_ColumnClick(object sender, ColumnClickEventArgs e) {

        }



        private void buttonKodningsfejl_U_Click(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// The CPR box is editable only while the checkbox is on, and it is emptied when the
        /// checkbox is turned off. Turning it off reloads the list. Turning it on waits for a CPR
        /// to be typed, so no reload is made yet.
        /// </summary>
        private void cbVisForCpr_U_CheckedChanged(object sender, EventArgs e)
        {
            textBoxCprNr_U.Enabled = cbVisForCpr_U.Checked;
            if (!textBoxCprNr_U.Enabled) textBoxCprNr_U.Text = "";

            if (!cbVisForCpr_U.Checked)
            {
                VenteProjekterListView.Enabled = false;
                getWaitingProjects(Ydernr, Initialer, true);
            }
        }

        /// <summary>
        /// Reloads once the text has at least 10 characters, and again on every later change while
        /// it stays that long. Clearing the box in `cbVisForCpr_U_CheckedChanged` does not trigger
        /// a reload from here.
        /// </summary>
        private void textBoxCprNr_U_TextChanged(object sender, EventArgs e)
        {

            if (textBoxCprNr_U.Text.Length >= 10)
            {
                VenteProjekterListView.Enabled = false;
                getWaitingProjects(Ydernr, Initialer, true);
            }
        }

        private void cbVisAfmeldte_U_CheckedChanged(object sender, EventArgs e)
        {
            VenteProjekterListView.Enabled = false;
            getWaitingProjects(Ydernr, Initialer, true);
        }



        private void cbVisLukkede_U_CheckedChanged(object sender, EventArgs e)
        {
            VenteProjekterListView.Enabled = false;
            getWaitingProjects(Ydernr, Initialer, true);
        }

        private void cbSupportCrossCons_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void listViewUpdateProjects_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e) {
            PreviewChanged();
        }

        private void PreviewRegistreringCheckBox_CheckedChanged(object sender, EventArgs e) {
            PreviewChanged();
        }

        /// <summary>
        /// Incrementing `previewId` makes `Preview` ignore replies to earlier requests. The popups
        /// already shown are quit.
        /// </summary>
        private void NextPreviewId(){
            previewId++;

            QuitPreviews();
        }

        /// <summary>
        /// Quits every preview popup and starts a new, empty list.
        /// </summary>
        private void QuitPreviews() {
            foreach (dk.dalvilix.Popup.PopupControl popup in previews) {
                popup.Quit();
            }
            previews = new List<dk.dalvilix.Popup.PopupControl>();
        }

        private void PreviewChanged() {
            CheckPreviewsDelayed();
        }


        /// <summary>
        /// Debounces preview checks. One Windows Forms timer is created on first use, and each call
        /// stops and restarts its 500 ms interval. A burst of selection changes therefore runs
        /// `CheckPreview` once, 500 ms after the last change, on the UI thread.
        /// </summary>
        void CheckPreviewsDelayed() {
            if (checkPreviewTimer == null) {
                checkPreviewTimer = new System.Windows.Forms.Timer();
                checkPreviewTimer.Tick += (s, e) => {
                    CheckPreview();
                };
                checkPreviewTimer.Interval = 500;
            }
            checkPreviewTimer.Stop();
            checkPreviewTimer.Start();
        }



        /// <summary>
        /// Stopping the timer makes each delayed check run once. There are three cases. On the view
        /// tab with preview on and 1 to 3 items selected, a new preview id is taken, an empty
        /// preview is shown and each project is requested. If 4 or more are selected, the selection
        /// is cleared and the user is warned. Otherwise the preview is hidden and its popups quit.
        /// </summary>
        void CheckPreview() {
            checkPreviewTimer.Stop();
            ListView lv = listViewUpdateProjects;

            if (ClientAdministrationTabControl.SelectedTab == VisningOgAendringsTabPage && PreviewRegistreringerCheckBox.Checked && lv.SelectedItems.Count > 0 && lv.SelectedItems.Count < 4) {
                NextPreviewId();
                PreviewForm.ShowHtml("", this, null);


                foreach (ListViewItem lvitem in lv.SelectedItems) {
                    XmlNode project = XmlUtil.Node((XmlNode)lvitem.Tag, "ProjectAnswer/DataRecords/DataRecord");
                    string tablename = XmlUtil.Value(project, "TableName");
                    string db_id = ComUtil.FieldValue(project, "DB_Id", "");
                    int s_id = ComUtil.FieldValue(project, "S_Id", -1);

                    client.previewTriggedProject(previewId, tablename, db_id, s_id);
                }
            } else {
                if (ClientAdministrationTabControl.SelectedTab == VisningOgAendringsTabPage && PreviewRegistreringerCheckBox.Checked && lv.SelectedItems.Count > 0) {
                    // Clearing the selection raises `ItemSelectionChanged` again, which schedules
                    // another check. That check finds nothing selected and takes the last branch.
                    lv.SelectedItems.Clear();

                    NextPreviewId();
                    PreviewForm.HidePreview(1000);

                    StatusPopup.ShowStatus("For mange valgt", "Du kan maximalt vælge at vise 3 elementer samtidigt", null, Color.Empty, Color.Empty, Color.Empty, Color.Empty, 10, false, PreviewRegistreringerCheckBox);
                } else {
                    PreviewForm.HidePreview(1000);
                    QuitPreviews();
                }
            }
        }

        /// <summary>
        /// Debounces rendering in the same way as `CheckPreviewsDelayed`. Several preview replies
        /// arriving close together produce a single render 500 ms after the last one.
        /// </summary>
        void ShowPreviewsDelayed() {
            if (checkShowPreviewTimer == null) {
                checkShowPreviewTimer = new System.Windows.Forms.Timer();
                checkShowPreviewTimer.Tick += (s, e) => {
                    ShowPreviews();
                };
                checkShowPreviewTimer.Interval = 500;
            }
            checkShowPreviewTimer.Stop();
            checkShowPreviewTimer.Start();
        }


        /// <summary>
        /// Replies whose id differs from the current `previewId` are dropped. A matching reply is
        /// turned into a popup control that uses the dummy answer and closing callbacks, so no
        /// answer is sent from a preview. The control is added to `previews` and a render is
        /// scheduled.
        /// </summary>
        internal void Preview(int previewId, XmlNode project, System.Collections.IDictionary clientContext) {
            if (previewId == this.previewId) {

                dk.dalvilix.Popup.PopupControl control = new dk.dalvilix.Popup.PopupControl(clientContext);

                control.GeneratePopup(project, dummypopupsendanswer, dummypopupclosing, true, true);
                previews.Add(control);
                ShowPreviewsDelayed();
            }
        }

        /// <summary>
        /// Sizes the preview window to the widest popup and the summed popup heights, skipping
        /// popups without a main form. For example, forms of 400x200 and 500x300 give maxwidth 500
        /// and height 501, so the size is 560x601.
        /// </summary>
        void ShowPreviews() {
            checkShowPreviewTimer.Stop();
            int maxwidth = 1;
            int height = 1;

            foreach (dk.dalvilix.Popup.PopupControl control in previews) {
                Form mainform = control.GetMainForm();
                if (mainform != null) {
                    if (mainform.Width > maxwidth) {
                        maxwidth = mainform.Width;
                    }
                    height += mainform.Height;
                }
            }

            PreviewForm.ShowHtml(dk.dalvilix.Popup.PopupControl.RenderHtml(previews), this, new Size(maxwidth + 60, height + 100));
        }


        /// <summary>
        /// Static entry point for preview replies. It forwards a reply to the admin form returned
        /// by `GetAdminForm` and drops it when that returns null.
        /// </summary>
        public static void gui_PreviewPopup(int previewId, XmlNode popup, System.Collections.IDictionary clientContext) {
            ClientAdminstration form = ClientAdminstration.GetAdminForm();
            if (form != null) {
                form.Preview(previewId, popup, clientContext);
            }
        }

        /// <summary>
        /// Completes at once with 0, so preview popups never forward user answers.
        /// </summary>
        public static IAsyncRes<int> dummypopupsendanswer(dk.dalvilix.Popup.PopupControl control, string command) {
            return new ConstantAsyncRes<int>(0);
        }

        public static void dummypopupclosing(dk.dalvilix.Popup.PopupControl control) {
        }

        private void ClientAdministrationTabControl_SelectedIndexChanged(object sender, EventArgs e) {
            PreviewChanged();
        }


        /// <summary>
        /// Exactly one of the two port boxes is editable: the new socket port when sockets are
        /// chosen, and the old port otherwise.
        /// </summary>
        private void cbUseSocket_CheckedChanged(object sender, EventArgs e) {
            LocalServerNewSocketPortTextBox.Enabled = cbUseSocket.Checked;
            LocalServerPortTextBox.Enabled = !cbUseSocket.Checked;
        }


        /// <summary>
        /// Clips the length to what remains of the string. For example, "abcdef" with start 2 and
        /// length 10 clips the length to 4 and returns "cdef". A null string or a start at or past
        /// the end returns "".
        /// </summary>
        private string SafeSubString(string s, int start, int length) {
            if (s == null) return "";
            if (start >= s.Length) return "";
            if (s.Length < length + start) length = s.Length - start;
            return s.Substring(start, length);

        }

        /// <summary>
        /// Cancels the requests started with this form as the owner argument, such as the patient
        /// record and rule queries. It also stops the pending preview check.
        /// </summary>
        private void ClientAdminstration_FormClosing(object sender, FormClosingEventArgs e) {
            Client.getInstance().CancelAllRequests(this, null);
            if (checkPreviewTimer != null) checkPreviewTimer.Stop();
        }

        private static void UpdateRedigeringsSelection(ListView lv, Button sletbtn, Button gendanbtn) {
        }


        private void UpdateDiagnoserListView_SelectedIndexChanged(object sender, EventArgs e) {
            UpdateRedigeringsSelection(UpdateDiagnoserListView, SletDiagnoserBtn, GendanDiagnoserBtn);
        }

        private void UpdateYdelserListView_SelectedIndexChanged(object sender, EventArgs e) {
            UpdateRedigeringsSelection(UpdateYdelserListView, SletYdelserBtn, GendanYdelserBtn);
        }

        private void UpdateLaboratorieVaerdierListView_SelectedIndexChanged(object sender, EventArgs e) {
            UpdateRedigeringsSelection(UpdateLaboratorieVaerdierListView, SletLaboratorievaerdierBtn, GendanLaboratorieVaerdierBtn);
        }

        private void UpdateMedicinListView_SelectedIndexChanged(object sender, EventArgs e) {
            UpdateRedigeringsSelection(UpdateMedicinListView, SletMedicinBtn, GendanMedicinBtn);
        }





        /// <summary>
        /// Deletes only records whose "Slettet" flag is false and removes their items. Records
        /// already deleted stay in the list unchanged.
        /// </summary>
        private void SletFraUpdateRedigering(ListView lv) {
            foreach (ListViewItem lvi in lv.SelectedItems) {
                DataRecord datarecord = lvi.Tag as DataRecord;
                if (!datarecord.getData("Slettet").asbool) {
                    Client.getInstance().Delete(datarecord);
                    lv.Items.Remove(lvi);
                }
            }
        }


        private void SletLaboratorievaerdierBtn_Click(object sender, EventArgs e) {
            SletFraUpdateRedigering(UpdateLaboratorieVaerdierListView);
        }

        private void SletYdelserBtn_Click(object sender, EventArgs e) {
            SletFraUpdateRedigering(UpdateYdelserListView);
        }

        private void SletMedicinBtn_Click(object sender, EventArgs e) {
            SletFraUpdateRedigering(UpdateMedicinListView);
        }

        private void SletDiagnoserBtn_Click(object sender, EventArgs e) {
            SletFraUpdateRedigering(UpdateDiagnoserListView);
        }

        /// <summary>
        /// The reverse of `SletFraUpdateRedigering`. Only records flagged "Slettet" are restored
        /// and removed from the list.
        /// </summary>
        private void GendanFraUpdateRedigering(ListView lv) {
            foreach (ListViewItem lvi in lv.SelectedItems) {

                DataRecord datarecord = lvi.Tag as DataRecord;
                if (datarecord.getData("Slettet").asbool) {
                    Client.getInstance().UnDelete(datarecord);
                    lv.Items.Remove(lvi);
                }
            }
        }


        private void GendanDiagnoserBtn_Click(object sender, EventArgs e) {
            GendanFraUpdateRedigering(UpdateDiagnoserListView);
        }

        private void GendanLaboratorieVaerdierBtn_Click(object sender, EventArgs e) {
            GendanFraUpdateRedigering(UpdateLaboratorieVaerdierListView);
        }

        private void GendanMedicinBtn_Click(object sender, EventArgs e) {
            GendanFraUpdateRedigering(UpdateMedicinListView);
        }

        private void GendanYdelserBtn_Click(object sender, EventArgs e) {
            GendanFraUpdateRedigering(UpdateYdelserListView);
        }



        /// <summary>
        /// Shows the explanation while the pointer is over the button;
        /// `DisableSentinelButton_MouseLeave` hides it again.
        /// </summary>
        private void DisableSentinelButton_MouseEnter(object sender, EventArgs e) {
            StatusPopup.ShowInformation(
@"Sentinel er slået TIL.

Der udveksles kun data for aktivt tilmeldte regler
(Se hvilke på fanebladet [Regel tilmelding]).

Hvis sentinel slås fra, indsamles der INGEN data 
fra det pågældende ydernummer.
", DisableSentinelButton);

        }

        private void button15_Click(object sender, EventArgs e) {

        }



        /// <summary>
        /// Shows the matching explanation for the enable button, which is hidden again on mouse
        /// leave.
        /// </summary>
        private void EnableSentinelButton_MouseEnter(object sender, EventArgs e) {
            StatusPopup.ShowInformation(
@"Sentinel er slået FRA.

Der indsamles der INGEN data
 fra det pågældende ydernummer.

Hvis sentinel slås til, udveksles der kun data for aktivt tilmeldte regler
(Se hvilke på fanebladet [Regel tilmelding], når sentinel er slået til).", EnableSentinelButton);
        }

        private void RegelTilmeldingInfoLabel_Click(object sender, EventArgs e) {

        }

        /// <summary>
        /// Acts only when both ydernr and initials are set. It hides the hover text and asks for
        /// confirmation, with No as the default button. On Yes it turns Sentinel on, resets
        /// `benytterSentinel` to null and redraws the form with `ReShow`.
        /// </summary>
        private void EnableSentinelButton_Click(object sender, EventArgs e) {
            if (!String.IsNullOrEmpty(Ydernr) && !String.IsNullOrEmpty(Initialer)) {
                StatusPopup.HideStatus();
                if (DialogResult.Yes == MessageBoxEx.ShowWarning(this,
@"Hvis du slår Sentinel til vil der gemmes data lokalt.

Der vil stadigt kun blive overført data i henhold til de regler som man aktivt tilmelder ydernummeret til på fanebladet [Regel tilmelding].

Er du sikker på at du vil tilmelde yderenummeret til Sentinel?",
                    "Slå Sentinel til",
                    MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2)) {
                    client.SaetBenytSentinel(Ydernr, Initialer, true);
                    benytterSentinel = null;
                    ReShow();
                }
            }
        }

        /// <summary>
        /// Mirrors `EnableSentinelButton_Click`, but turns Sentinel off after a longer warning,
        /// again with No as the default.
        /// </summary>
        private void DisableSentinelButton_Click(object sender, EventArgs e) {
            if (!String.IsNullOrEmpty(Ydernr) && !String.IsNullOrEmpty(Initialer)) {
                StatusPopup.HideStatus();
                if (DialogResult.Yes == MessageBoxEx.ShowWarning(this,
@"Hvis du slår Sentinel fra vil der IKKE indsamles data .

Hvis man senere ønsker at deltage i sentinel kan disse manglende data give ufuldstændige rapporter.
Sentinel vil ikke længere kunne foretage obligatoriske indberetninger såsom årskontroller for kroniske sygdomme. Din praksis skal derfor finde en alternativ måde at indberette på.

Hvis man blot ønsker at styre hvad der udveksles, kan man alternativt til framelding kigge på fanebladet [Regel tilmelding], hvor det kan vælges hvilke udvekslingsregler man ønsker at deltage i. Sentinel udveksler ikke data, som praksis ikke aktivt har godkendt på dette faneblad.

Er du sikker på at du vil melde ydernummeret fra Sentinel?",
                    "Slå Sentinel fra",
                    MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2)) {
                    client.SaetBenytSentinel(Ydernr, Initialer, false);
                    benytterSentinel = null;
                    ReShow();
                }
            } 
        }

        private void EnableSentinelButton_MouseLeave(object sender, EventArgs e) {
            StatusPopup.HideStatus();
        }

        private void DisableSentinelButton_MouseLeave(object sender, EventArgs e) {
            StatusPopup.HideStatus();
        }

        /// <summary>
        /// Collects the distinct S_Id values of the selected rules; for example, rows with S_Id 5,
        /// 5 and 7 give {5, 7}. The server is called only when at least one rule is selected.
        /// </summary>
        private void TilmeldReglerButton_Click(object sender, EventArgs e) {
            var lv = MuligeReglerListView;
            var regeltilmeldinger = new HashSet<int>();
            foreach (ListViewItem lvi in lv.SelectedItems) {
                int s_id = ((DataRecord)lvi.Tag).getData("S_Id").asint;
                if (!regeltilmeldinger.Contains(s_id)) {
                    regeltilmeldinger.Add(s_id);
                }
            }

            if (regeltilmeldinger.Count > 0) {
                client.TilmeldRegler(Ydernr, Initialer, regeltilmeldinger);
            }
        }

        /// <summary>
        /// Same as `TilmeldReglerButton_Click`, but unsubscribes the selected subscribed rules.
        /// </summary>
        private void FrameldReglerButton_Click(object sender, EventArgs e) {
            var lv = TilmeldteReglerListView;
            var regeltilmeldinger = new HashSet<int>();
            foreach (ListViewItem lvi in lv.SelectedItems) {
                int s_id = ((DataRecord)lvi.Tag).getData("S_Id").asint;
                if (!regeltilmeldinger.Contains(s_id)) {
                    regeltilmeldinger.Add(s_id);
                }
            }

            if (regeltilmeldinger.Count > 0) {
                client.FrameldRegler(Ydernr, Initialer, regeltilmeldinger);
            }
        }

        /// <summary>
        /// Called with the ydernr whose rule subscriptions changed. Under `synchRoot` it schedules
        /// `updateRegler` through the form's executer, but only when the form is open for that same
        /// ydernr.
        /// </summary>
        internal static void regelTilmeldingAendret(string ydernr) {
            lock (synchRoot) {

                if (singleton != null && singleton.Ydernr == ydernr) {
                    singleton.Executer().AsyncExec(singleton.updateRegler, false);
                }

            }
        }

        void updateRegler() {
            // The lists are cleared before the two queries, so stale rules are not shown while the
            // replies are pending. Errors leave the lists empty and are shown.
            RegelDescriptionTextBox.Clear();
            MuligeReglerListView.Clear();
            TilmeldteReglerListView.Clear();
            // With no ydernr, no queries are sent and both lists stay empty. The two queries run
            // independently: the flag false fills the possible list and true fills the subscribed
            // list, each with its own error message.
            if (!string.IsNullOrEmpty(Ydernr)) {
                client.QueryRegler(Ydernr, false, this).OnSuccess((o, r)=>{ SetMuligeRegler(r); }).OnError((o, e)=>{ StatusPopup.ShowError("Fejl", "Kunne ikke hente mulige regler"); });
                client.QueryRegler(Ydernr, true, this).OnSuccess((o, r)=>{ SetTilmeldteRegler(r); }).OnError((o, e)=>{ StatusPopup.ShowError("Fejl", "Kunne ikke hente tilmeldte regler"); });
            }
        }
    }
}
