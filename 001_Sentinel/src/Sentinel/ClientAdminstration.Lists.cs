/*
 * Fills the form's list views with records and project data and moves admin settings between the
 * form's controls and the property store. The service, lab value and medication lists are each
 * rebuilt by one pattern: take off the item sorter, clear the list and rebuild its columns and
 * rows, tag each row with its source record, then put the sorter back and re-run the list's
 * selection handler. Project lists are built either from an XML answer or from project objects.
 * Static methods take a lock and forward to the singleton instance, and thin wrappers read the
 * filter checkboxes before sending requests to the client.
 */
using System;
using System.Xml;
using System.Collections;
using System.Windows.Forms;

using System.Collections.Generic;

using dk.dalvilix.Util;
using dk.dalvilix.Popup;
using dk.dalvilix.Status;
using System.Linq;
using dk.dalvilix.sentinel.Models.SentinelSchema;
using dk.welvelio.Property;

namespace Sentinel
{
	public partial class ClientAdminstration : System.Windows.Forms.Form
	{
        private bool visSidstOpdateret = true;
        List<PopupControl> previews=new List<PopupControl>();

        #region DataSet styring         
        /// <summary>
        /// Rebuilds the services list from the given records, one row per record. A null or empty
        /// collection gives a single placeholder column and no rows.
        /// </summary>
        private void setUY(DataRecords dataRecords)
        {
            ListView lv = UpdateYdelserListView;
            // The current sorter is saved and taken off while rows are added, then put back and
            // applied once in the finally block.
            IComparer lvItemSorter = lv.ListViewItemSorter;
            lv.ListViewItemSorter = null;
            try
            {
                lv.SuspendLayout();
                lv.Clear();
                lv.Enabled = true;

                lv.View = System.Windows.Forms.View.Details;
                lv.LabelEdit = false;
                lv.AllowColumnReorder = false;
                lv.CheckBoxes = false;

                lv.FullRowSelect = true;
                lv.GridLines = false;
                lv.Sorting = System.Windows.Forms.SortOrder.Ascending;

                // Columns are only created when there is data, so the column set depends on
                // whether records came back.
                if (dataRecords != null && dataRecords.Count > 0)
                {
                    //Add columns
                    lv.Columns.Add("Datotid", 120, HorizontalAlignment.Left);
                    lv.Columns.Add("Kode", 40, HorizontalAlignment.Left);
                    lv.Columns.Add("Tekst", 200, HorizontalAlignment.Left);
                    
                    lv.Columns.Add("Cpr", 80, HorizontalAlignment.Left);
                    lv.Columns.Add("Initial", 40, HorizontalAlignment.Left);
                    lv.Columns.Add("Slettet", 40, HorizontalAlignment.Left);
                    lv.Columns.Add("Godkendt", 120, HorizontalAlignment.Left);
                    lv.Columns.Add("jf. regel", 60, HorizontalAlignment.Left);

                    foreach (DataRecord dr in dataRecords)
                    {
                        // The event time is shown if present; if it formats to an empty string,
                        // the update time is used instead.
                        string t = dr.getData("HaendelsesTidspunkt").getasstring("yyyy-MM-dd HH':'mm':'ss");
                        t = !String.IsNullOrEmpty(t) ? t : dr.getData("Opdateret").getasstring("yyyy-MM-dd HH':'mm':'ss");

                        ListViewItem lvi = new System.Windows.Forms.ListViewItem(t);
                        // The source record is kept in Tag so selection handlers can get back to
                        // it from the row.
                        lvi.Tag = dr;
                        lvi.SubItems.Add(dr.getData("YdelsesKode").getasstring());
                        lvi.SubItems.Add(dr.getData("YdelsesTekst").getasstring());
                        lvi.SubItems.Add(dr.getData("Cpr").getasstring());
                        lvi.SubItems.Add(dr.getData("Initialer").getasstring());
                        // Shows Ja or Nej depending on the record's Slettet flag.
                        string s = dr.getData("Slettet").asbool ? "Ja" : "Nej";
                        lvi.SubItems.Add(s);
                        lvi.SubItems.Add(dr.getData("SynkGodkendtTidspunkt").getasstring("yyyy-MM-dd HH':'mm':'ss"));
                        lvi.SubItems.Add(dr.getData("SynkGodkendtRegel").getasstring());

                        lv.Items.Add(lvi);
                    }
                }
                else
                {
                    lv.Columns.Add("Ingen ydelser fundet", 400, HorizontalAlignment.Left);
                }
            }
            finally
            {
                // A sorter is put back only if one was set before the rebuild; Sort then orders
                // the new rows once.
                if (lvItemSorter != null)
                {
                    lv.ListViewItemSorter = lvItemSorter;
                    lv.Sort();
                }
                lv.ResumeLayout();
                // Clear has dropped any selection, so the handler is called directly with null
                // arguments to bring dependent controls in line with the rebuilt list.
                UpdateYdelserListView_SelectedIndexChanged(lv, null);
            }
        }
        /// <summary>
        /// Shows a single searching placeholder column in the lab values list while a search is
        /// running, and clears its rows.
        /// </summary>
        private void setUL_Searching()
        {
            ListView lv = UpdateLaboratorieVaerdierListView;
            // The sorter is set to null here and not saved, unlike in setUL.
            lv.ListViewItemSorter = null;
            try
            {
                lv.SuspendLayout();
                lv.Clear();
                lv.Columns.Add("Søger ...", 400, HorizontalAlignment.Left);
            }
            finally
            {
                lv.ResumeLayout();
                // Re-runs the selection handler because the rows and any selection have just been
                // cleared.
                UpdateLaboratorieVaerdierListView_SelectedIndexChanged(lv, null);
            }
		}
        /// <summary>
        /// Fills the lab values list the same way as setUY does for services, with value and unit
        /// columns added.
        /// </summary>
        private void setUL(DataRecords dataRecords)
        {
            // Same save, clear and restore steps as setUY, so the sorter is applied once after all
            // rows are in.
            ListView lv = UpdateLaboratorieVaerdierListView;
            IComparer lvItemSorter = lv.ListViewItemSorter;
            lv.ListViewItemSorter = null;
            try
			{
                lv.SuspendLayout();
                lv.Clear();
                lv.Enabled = true;

                lv.View = System.Windows.Forms.View.Details;
                lv.LabelEdit = false;
                lv.AllowColumnReorder = false;
                lv.CheckBoxes = false;

                lv.FullRowSelect = true;
                lv.GridLines = false;
                lv.Sorting = System.Windows.Forms.SortOrder.Ascending;

                // A null or empty collection leaves only the placeholder column added in the else
                // branch.
                if (dataRecords != null && dataRecords.Count > 0)
                {
                    //Add columns
                    lv.Columns.Add("Datotid", 120, HorizontalAlignment.Left);
                    lv.Columns.Add("Kode", 80, HorizontalAlignment.Left);
                    lv.Columns.Add("Tekst", 100, HorizontalAlignment.Left);
                    lv.Columns.Add("Vaerdi", 50, HorizontalAlignment.Left);
                    lv.Columns.Add("Enhed", 50, HorizontalAlignment.Left);
                    lv.Columns.Add("Cpr", 80, HorizontalAlignment.Left);
                    lv.Columns.Add("Initial", 40, HorizontalAlignment.Left);
                    lv.Columns.Add("Slettet", 40, HorizontalAlignment.Left);
                    lv.Columns.Add("Godkendt", 120, HorizontalAlignment.Left);
                    lv.Columns.Add("jf. regel", 60, HorizontalAlignment.Left);

                    foreach (DataRecord dr in dataRecords)
                    {
                        string t = dr.getData("HaendelsesTidspunkt").getasstring("yyyy-MM-dd HH':'mm':'ss");
                        t = !String.IsNullOrEmpty(t) ? t : dr.getData("Opdateret").getasstring("yyyy-MM-dd HH':'mm':'ss");

                        ListViewItem lvi = new System.Windows.Forms.ListViewItem(t);
                        lvi.Tag = dr;
                        lvi.SubItems.Add(dr.getData("Kode").getasstring());
                        lvi.SubItems.Add(dr.getData("KodeBetydning").getasstring());
                        // The sign of _Operator sets a prefix on the value: negative gives "< ",
                        // positive gives "> ", and zero leaves it alone, so an operator of -1 with
                        // a value of 5 is shown as "< 5".
                        int op = dr.getData("_Operator").asint;
                        String value = dr.getData("Vaerdi").getasstring();
                        if (op < 0) {
                            value = "< " + value;
                        }
                        if (op > 0) {
                            value = "> " + value;
                        }
                        lvi.SubItems.Add(value);
                        lvi.SubItems.Add(dr.getData("Enhed").getasstring());
                        lvi.SubItems.Add(dr.getData("Cpr").getasstring());
                        lvi.SubItems.Add(dr.getData("Initialer").getasstring());
                        string s = dr.getData("Slettet").asbool ? "Ja" : "Nej";
                        lvi.SubItems.Add(s);
                        lvi.SubItems.Add(dr.getData("SynkGodkendtTidspunkt").getasstring("yyyy-MM-dd HH':'mm':'ss"));
                        lvi.SubItems.Add(dr.getData("SynkGodkendtRegel").getasstring());

                        lv.Items.Add(lvi);
                    }
                }
                else
                {
                    // Placeholder shown when no lab values came back; no rows are added.
                    lv.Columns.Add("Ingen patientværdier fundet", 400, HorizontalAlignment.Left);
                }
            }
            finally
            {
                if (lvItemSorter != null)
                {
                    lv.ListViewItemSorter = lvItemSorter;
                    // Sorts once after all rows are added, using the sorter saved at the start.
                    lv.Sort();
                }
                lv.ResumeLayout();
                UpdateLaboratorieVaerdierListView_SelectedIndexChanged(lv, null);
            }
        }
        /// <summary>
        /// Shows a single searching placeholder column in the medication list while a search is
        /// running, and clears its rows.
        /// </summary>
        private void setUM_Searching()
        {
            ListView lv = UpdateMedicinListView;
            lv.ListViewItemSorter = null;
            try
            {
                lv.SuspendLayout();
                lv.Clear();
                lv.Columns.Add("Søger ...", 400, HorizontalAlignment.Left);
            }
            finally
            {
                // The selection handler runs after the resume so it sees the cleared list.
                lv.ResumeLayout();
                UpdateMedicinListView_SelectedIndexChanged(lv, null);
            }
        }
        /// <summary>
        /// Rebuilds the medication list the same way setUY does, with strength, unit, form, dosage
        /// and indication columns.
        /// </summary>
        private void setUM(DataRecords dataRecords)
        {
            ListView lv = UpdateMedicinListView;
            IComparer lvItemSorter = lv.ListViewItemSorter;
            lv.ListViewItemSorter = null;
            try
            {
                lv.SuspendLayout();
                lv.Clear();
                lv.Enabled = true;

                lv.View = System.Windows.Forms.View.Details;
                lv.LabelEdit = false;
                lv.AllowColumnReorder = false;
                lv.CheckBoxes = false;

                lv.FullRowSelect = true;
                lv.GridLines = false;
                lv.Sorting = System.Windows.Forms.SortOrder.Ascending;

                if (dataRecords != null && dataRecords.Count > 0)
                {
                    //Add columns
                    lv.Columns.Add("Datotid", 120, HorizontalAlignment.Left);
                    lv.Columns.Add("ATC", 80, HorizontalAlignment.Left);
                    lv.Columns.Add("Navn", 100, HorizontalAlignment.Left);
                    lv.Columns.Add("Styrke", 50, HorizontalAlignment.Left);
                    lv.Columns.Add("Enhed", 50, HorizontalAlignment.Left);
                    lv.Columns.Add("Form", 50, HorizontalAlignment.Left);
                    lv.Columns.Add("Dosering", 100, HorizontalAlignment.Left);
                    lv.Columns.Add("Indikation", 100, HorizontalAlignment.Left);
                    lv.Columns.Add("Cpr", 80, HorizontalAlignment.Left);
                    lv.Columns.Add("Initial", 40, HorizontalAlignment.Left);
                    lv.Columns.Add("Slettet", 40, HorizontalAlignment.Left);
                    lv.Columns.Add("Godkendt", 120, HorizontalAlignment.Left);
                    lv.Columns.Add("jf. regel", 60, HorizontalAlignment.Left);

                    foreach (DataRecord dr in dataRecords)
                    {
                        string t = dr.getData("HaendelsesTidspunkt").getasstring("yyyy-MM-dd HH':'mm':'ss");
                        t = !String.IsNullOrEmpty(t) ? t : dr.getData("Opdateret").getasstring("yyyy-MM-dd HH':'mm':'ss");

                        ListViewItem lvi = new System.Windows.Forms.ListViewItem(t);
                        lvi.Tag = dr;
                        lvi.SubItems.Add(dr.getData("AtcKode").getasstring());
                        lvi.SubItems.Add(dr.getData("Navn").getasstring());
                        // Strength is shown exactly as stored; unlike the lab value column, no
                        // operator prefix is applied.
                        String value = dr.getData("Styrke").getasstring();
                        lvi.SubItems.Add(value);
                        lvi.SubItems.Add(dr.getData("StyrkeEnhed").getasstring());
                        lvi.SubItems.Add(dr.getData("Form").getasstring());
                        lvi.SubItems.Add(dr.getData("DosKort").getasstring());
                        lvi.SubItems.Add(dr.getData("Indikation").getasstring());
                        lvi.SubItems.Add(dr.getData("Cpr").getasstring());
                        lvi.SubItems.Add(dr.getData("Initialer").getasstring());
                        string s = dr.getData("Slettet").asbool ? "Ja" : "Nej";
                        lvi.SubItems.Add(s);
                        lvi.SubItems.Add(dr.getData("SynkGodkendtTidspunkt").getasstring("yyyy-MM-dd HH':'mm':'ss"));
                        lvi.SubItems.Add(dr.getData("SynkGodkendtRegel").getasstring());

                        lv.Items.Add(lvi);
                    }
                }
                else
                {
                    // Placeholder shown when no medication records came back.
                    lv.Columns.Add("Ingen medicin registreringer fundet", 400, HorizontalAlignment.Left);
                }
            }
            finally
            {
                if (lvItemSorter != null)
                {
                    lv.ListViewItemSorter = lvItemSorter;
                    lv.Sort();
                }
                lv.ResumeLayout();
                UpdateMedicinListView_SelectedIndexChanged(lv, null);
            }
        }

        #endregion
        /// <summary>
        /// Rebuilds the projects list from an XML answer that holds project definitions and the
        /// project data rows to show.
        /// </summary>
        private void setUP(System.Xml.XmlNode projectData)
        {
            ListView lv = listViewUpdateProjects;
            IComparer lvItemSorter = lv.ListViewItemSorter;
            lv.ListViewItemSorter = null;
            try
            {
                lv.SuspendLayout();
                lv.Clear();
                // Enables the list again after updateUP disabled it while the request was running.
                lv.Enabled = true;

                lv.View = System.Windows.Forms.View.Details;
                lv.LabelEdit = false;
                lv.AllowColumnReorder = false;
                lv.CheckBoxes = false;

                lv.FullRowSelect = true;
                lv.GridLines = false;
                lv.Sorting = System.Windows.Forms.SortOrder.Ascending;

                //Add columns
                lv.Columns.Add("Trigget", 120, HorizontalAlignment.Left);
                lv.Columns.Add("Projekt", 120, HorizontalAlignment.Left);
                lv.Columns.Add("Cpr", 80, HorizontalAlignment.Left);
                lv.Columns.Add("Fornavn", 80, HorizontalAlignment.Left);
                lv.Columns.Add("Efternavn", 80, HorizontalAlignment.Left);
                lv.Columns.Add("Initial", 40, HorizontalAlignment.Left);

                // A new lookup table is built on every call, mapping each project's ProjectName to
                // its definition node.
                SentinelProjectsUpdatable = new Hashtable();
                XmlNodeList xl = XmlUtil.Nodes(projectData, "SentinelProject");
                if (xl != null)
                {
                    foreach (XmlNode xn in xl)
                    {
                        string name = XmlUtil.Value(xn, "ProjectDefinition/ProjectName", "", null);
                        // Hashtable.Add throws on a duplicate key, so two definitions with the
                        // same ProjectName stop the rebuild; the finally block still restores the
                        // sorter and resumes layout.
                        SentinelProjectsUpdatable.Add(name, xn);
                    }
                }

                xl = XmlUtil.Nodes(projectData, "ProjectData");
                if (xl != null)
                    foreach (XmlNode xn in xl)
                    {
                        // Each data row is matched to its definition through the TableName of its
                        // answer record.
                        String s_name = XmlUtil.Value(xn, "ProjectAnswer/DataRecords/DataRecord/TableName", "", null);
                        // The Hashtable indexer returns null for an unknown key, so rows with no
                        // definition keep the raw table name.
                        System.Xml.XmlNode sp = (System.Xml.XmlNode)SentinelProjectsUpdatable[s_name];
                        if (sp != null)
                        {
                            // If the definition is found, its visible name replaces the table
                            // name, with the table name passed as the fallback.
                            s_name = XmlUtil.Value(sp, "ProjectDefinition/ProjectVisibleName", s_name, null);
                        }
                        // The trigger time is read from the answer's Trigget field, with
                        // DateTime.Now passed as the default value.
                        DateTime trigget_at = XmlUtil.Value(xn, "ProjectAnswer/DataRecords/DataRecord/DataElements/DataElement/DateTimeValue[../FieldName='Trigget']", DateTime.Now, null);
                        string cpr = XmlUtil.Value(xn, "Stamdata/DataRecords/DataRecord/DataElements/DataElement/StringValue[../FieldName='Cpr']", "", null);
                        string fornavn = XmlUtil.Value(xn, "Stamdata/DataRecords/DataRecord/DataElements/DataElement/StringValue[../FieldName='Fornavn']", "", null);
                        string efternavn = XmlUtil.Value(xn, "Stamdata/DataRecords/DataRecord/DataElements/DataElement/StringValue[../FieldName='Efternavn']", "", null);
                        string initialer = XmlUtil.Value(xn, "ProjectAnswer/DataRecords/DataRecord/DataElements/DataElement/StringValue[../FieldName='Initialer']", "", null);

                        ListViewItem lvi = new System.Windows.Forms.ListViewItem(trigget_at.ToString("yyyy-MM-dd HH':'mm':'ss"));
                        // The whole ProjectData node is kept in Tag so later actions on the row
                        // can send it back to the client.
                        lvi.Tag = xn;
                        lvi.SubItems.Add(s_name);
                        lvi.SubItems.Add(cpr);
                        lvi.SubItems.Add(fornavn);
                        lvi.SubItems.Add(efternavn);
                        lvi.SubItems.Add(initialer);
                        lv.Items.Add(lvi);
                    }
            }
            finally
            {
                if (lvItemSorter != null)
                {
                    lv.ListViewItemSorter = lvItemSorter;
                    lv.Sort();
                }
                lv.ResumeLayout();
            }
            // Runs after the finally block, so it is only reached when the rebuild finishes
            // without an exception.
            PreviewChanged();
        }


        /// <summary>
        /// Disables the projects list and asks for the finished projects; setUP enables the list
        /// again when it rebuilds it.
        /// </summary>
        private void updateUP()
        {
            listViewUpdateProjects.Enabled = false;
            getFinishProjects();
        }

        #region Public statics for updating the interface
        /// <summary>
        /// Takes the synchRoot lock and forwards to the singleton instance; if no instance is set,
        /// the data is dropped.
        /// </summary>
        static public void setProjectsDisabled(System.Xml.XmlNode disabledProjects)
        {
            lock (synchRoot)
            {
                if (singleton != null)
                {
                    singleton.setDP(disabledProjects);
                }
            }
        }
        /// <summary>
        /// Forwards straight to setUP.
        /// </summary>
        private void setDP(System.Xml.XmlNode projectData)
        {
            setUP(projectData);
        }
        /// <summary>
        /// Fills the joined and available project lists from two sequences of project objects. Both
        /// lists get the same three columns, and a null sequence leaves that list with columns but
        /// no rows.
        /// </summary>
        public void setP(IEnumerable<SentinelProjectType> tilmeldte, IEnumerable<SentinelProjectType> mulige)
        {
            ListView lv = TilmeldteProjecterListView;
            // This method does not save or restore an item sorter, unlike the record lists.
            try
            {
                lv.SuspendLayout();
                lv.Clear();

                lv.View = System.Windows.Forms.View.Details;
                lv.LabelEdit = false;
                lv.AllowColumnReorder = false;
                lv.CheckBoxes = false;

                lv.FullRowSelect = true;
                lv.GridLines = false;
                lv.Sorting = System.Windows.Forms.SortOrder.Ascending;

                //Add columns
                lv.Columns.Add("Projekt", 120, HorizontalAlignment.Left);
                lv.Columns.Add("Start", 70, HorizontalAlignment.Left);
                lv.Columns.Add("Slut", 70, HorizontalAlignment.Left);

                if (tilmeldte != null)
                {
                    foreach(var p in tilmeldte)
                    {
                        ListViewItem lvi =
                            new System.Windows.Forms.ListViewItem(p.ProjectNameToShow);
                        // The project object goes in Tag so the row can be traced back to its
                        // project.
                        lvi.Tag = p;
                        // Start and end dates are shown in the current culture's short date
                        // format.
                        lvi.SubItems.Add(p.ProjectStart.ToShortDateString());
                        lvi.SubItems.Add(p.ProjectEnd.ToShortDateString());

                        lv.Items.Add(lvi);
                    }
                }
            }
            finally
            {
                lv.ResumeLayout();
            }

            // The same variable is reused for the second list, with the same layout as the first.
            lv = MuligeProjecterListView;
            try
            {
                lv.SuspendLayout();
                lv.Clear();

                lv.View = System.Windows.Forms.View.Details;
                lv.LabelEdit = false;
                lv.AllowColumnReorder = false;
                lv.CheckBoxes = false;

                lv.FullRowSelect = true;
                lv.GridLines = false;
                lv.Sorting = System.Windows.Forms.SortOrder.Ascending;

                //Add columns
                lv.Columns.Add("Projekt", 120, HorizontalAlignment.Left);
                lv.Columns.Add("Start", 70, HorizontalAlignment.Left);
                lv.Columns.Add("Slut", 70, HorizontalAlignment.Left);

                if (mulige != null)
                {
                    foreach (var p in mulige)
                    {
                        ListViewItem lvi =
                            new System.Windows.Forms.ListViewItem(p.ProjectNameToShow);
                        lvi.Tag = p;
                        lvi.SubItems.Add(p.ProjectStart.ToShortDateString());
                        lvi.SubItems.Add(p.ProjectEnd.ToShortDateString());
                        lv.Items.Add(lvi);
                    }
                }
            }
            finally
            {
                lv.ResumeLayout();
            }
        }
        /// <summary>
        /// Takes the synchRoot lock and forwards both sequences to the singleton instance; nothing
        /// happens when no instance is set.
        /// </summary>
        static public void setProjects(IEnumerable<SentinelProjectType> tilmeldte, 
                                       IEnumerable<SentinelProjectType>mulige)
        {
            lock (synchRoot)
            {
                if (singleton != null)
                {
                    singleton.setProjektRegelListView(tilmeldte, mulige);
                }
            }
        }
        #endregion

        #region Get data from client
        /// <summary>
        /// Builds the filters from the form's checkboxes and asks the client for waiting projects.
        /// </summary>
        void getWaitingProjects(string ydernr, string initialer, bool reducedinfo)
        {
            String cpr = null;
            // A CPR filter is only sent when its checkbox is on and the box holds at least 10
            // characters; otherwise cpr stays null.
            if (cbVisForCpr_U.Checked && textBoxCprNr_U.Text.Length >= 10)
            {
                cpr = textBoxCprNr_U.Text.normalizeCPR();
            }
            // Initials are cleared to null unless the own-only checkbox is on.
            if (!cbVisKunEgne_U.Checked)
            {
                initialer = null;
            }

            // No request is sent when the ydernr argument is null or empty.
            if (!String.IsNullOrEmpty(ydernr))
            {
                client.getWaitingProjects(ydernr, initialer, cpr, cbVisAfmeldte_U.Checked, cbVisLukkede_U.Checked, reducedinfo);
            }
        }
        void getActuelTransferMode(string ydernr) {
            client.getActuelTransferMode(ydernr);
        }
        void getProjects(string ydernr, string initialer)
        {
            client.getProjects(ydernr, initialer);
        }
        void subProject(string projectname,string ydernr,string initialer)
        {
            client.FrameldProjekt(projectname,ydernr,initialer);
        }
        void dowaitingProject(System.Xml.XmlNode waitingproject)
        {
            client.dowaitingProject(waitingproject);
        }
        void doUpdateProject(XmlNode project)
        {
            client.doUpdateProject(project);
        }
        /// <summary>
        /// Builds an Update command from a project record, changes its timestamp and Besvaret
        /// value, and hands it to the client while a status popup is shown.
        /// </summary>
        void doDisableProject(XmlNode project)
        {
            StatusPopup.ShowInformation("Information", "Sletter record");
            XmlDocument xml_doc = ComUtil.makeSimpleCommand("Update");
            XmlElement el_data = xml_doc.DocumentElement.AppendChildX(project) as XmlElement;
            XmlUtil.Value(el_data, "TableName", "", null);
            // ProjektNavn is removed from the record before it is sent.
            ComUtil.RemoveField(el_data, "ProjektNavn");

            ComUtil.setRecordValue(el_data, "Opdateret", DateTime.Now);
            int bes = ComUtil.FieldValue(el_data, "Besvaret", 0);
            // Besvaret is flipped in sign and one is added to its size: 0 becomes -1, 2 becomes
            // -3, and -3 becomes 4.
            int new_bes = bes < 0 ? ((bes - 1) * -1) : ((bes + 1) * -1);
            ComUtil.setRecordValue(el_data, "Besvaret", new_bes);

            // DB_Id and S_Id are moved from the data elements into the where elements.
            ComUtil.MoveDataElementToWhereElements(el_data, "DB_Id");
            ComUtil.MoveDataElementToWhereElements(el_data, "S_Id");

            //update storage
            client.UpdateProjectDisabled(xml_doc);
			StatusPopup.HideStatus();
        }
        #endregion

        /// <summary>
        /// The constructor is private, so instances can only be made inside the class; the static
        /// methods act through the singleton field instead.
        /// </summary>
        private ClientAdminstration()
        {
            this.InitializeComponent();
        }

        #region Admin setup
        /// <summary>
        /// Copies settings between the property store and the controls: true loads the controls
        /// from properties, false writes the control values back.
        /// </summary>
        public void update(bool tocontrols)
        {
            if (tocontrols)
            {
                // Each property is read with a default from Constants, so missing keys still fill
                // the box.
                LocalServerHostTextBox.Text = Props.GetStr(Constants.localServerHostPropName, Constants.defaultLocalServerHost);
                LocalServerPortTextBox.Text = Props.GetStr(Constants.localServerPortPropName, Constants.defaultLocalServerPort.ToString());
                ClientPortTextBox.Text = Props.GetStr(Constants.clientPortPropName, Constants.defaultClientPort.ToString());

                // The socket checkbox is ticked only when the stored value equals selectYes; any
                // other value leaves it unticked.
                if (Props.GetStr(Constants.UseSocketConnectionName, Constants.defaultUseSocketConnection) == Constants.selectYes)
                {
                    cbUseSocket.Checked = true;
                }
                else
                {
                    cbUseSocket.Checked = false;
                }
                LocalServerNewSocketPortTextBox.Text = Props.GetStr(Constants.localServerNewSocketPortPropName, "");
                // Cross-client support is stored as an integer and counts as on only when it
                // equals 1.
                cbSupportCrossClientCons.Checked = Props.GetInt(Constants.SupportCrossClientConsPropName, 0) == 1 ? true : false;
                MinIPTextBox.Text = Props.GetStr(Constants.minIpAddrPropName, "");
                MaxIPtextBox.Text = Props.GetStr(Constants.maxIpAddrPropName, "");
                ClientIdentifierTextBox.Text = Props.GetStr(Constants.ClientIdentifierPropName, "");

                PopupDelayTextBox.Text = Props.GetStr(Constants.PopupDelayPropName, "");

                // Called with null arguments so controls that depend on the socket setting match
                // the value just loaded.
                cbUseSocket_CheckedChanged(null, null);
            }
            else
            {
                Props.Add(
                    Constants.localServerHostPropName,
                    LocalServerHostTextBox.Text
                );
                Props.Add(
                    Constants.localServerPortPropName,
                    LocalServerPortTextBox.Text
                );
                Props.Add(
                    Constants.clientPortPropName,
                    ClientPortTextBox.Text
                );

                // An unticked box stores defaultUseSocketConnection, not an empty value, so the
                // load step reads it back as unticked unless that default equals selectYes.
                if (cbUseSocket.Checked)
                {
                    Props.Add(
                        Constants.UseSocketConnectionName,
                        Constants.selectYes
                    );
                }
                else
                {
                    Props.Add(
                        Constants.UseSocketConnectionName,
                        Constants.defaultUseSocketConnection
                    );
                }
                Props.Add(
                    Constants.localServerNewSocketPortPropName,
                    LocalServerNewSocketPortTextBox.Text
                );
                // Stored as "1" or "0" so the GetInt check on load sees 1 for a ticked box.
                Props.Add(
                    Constants.SupportCrossClientConsPropName,
                    cbSupportCrossClientCons.Checked ? "1" : "0"
                );
                // An empty box removes the property instead of storing an empty string; the same
                // rule applies to max IP, client identifier and popup delay.
                if (MinIPTextBox.Text == "")
                {
                    Props.Remove(
                        Constants.minIpAddrPropName
                    );
                }
                else
                {
                    Props.Add(
                        Constants.minIpAddrPropName,
                        MinIPTextBox.Text
                    );
                }
                if (MaxIPtextBox.Text == "")
                {
                    Props.Remove(
                        Constants.maxIpAddrPropName
                    );
                }
                else
                {
                    Props.Add(
                        Constants.maxIpAddrPropName,
                        MaxIPtextBox.Text
                    );
                }
                if (ClientIdentifierTextBox.Text == "")
                {
                    Props.Remove(
                        Constants.ClientIdentifierPropName
                    );
                }
                else
                {
                    Props.Add(
                        Constants.ClientIdentifierPropName,
                        ClientIdentifierTextBox.Text
                    );
                }

                // Text in the popup delay box is stored as given, without any number check here.
                if (PopupDelayTextBox.Text == "")
                {
                    Props.Remove(
                        Constants.PopupDelayPropName
                        );
                }
                else
                {
                    Props.Add(
                        Constants.PopupDelayPropName,
                        PopupDelayTextBox.Text
                    );
                }
            }
        }
        #endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed components are only released on an explicit Dispose, not during
			// finalization.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
    }
}
