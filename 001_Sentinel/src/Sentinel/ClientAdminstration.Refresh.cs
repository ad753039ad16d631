/*
 * Shows and refreshes the single ClientAdminstration window for the current ydernummer, and feeds
 * it data that arrives from elsewhere. ReShow rebuilds the tab set from adminContext and the
 * practice-consent flag. When consent is still unknown, ReShow asks the client for the ydernummer
 * options and returns; SetYdernrOptioner stores the answer and calls ReShow again. The public
 * static entry points lock synchRoot and do nothing when no window exists; they either change the
 * window directly or queue the change through Executer().AsyncExec. The set* methods rebuild
 * ListViews from XML nodes or DataRecords, detaching the sorter while filling and reattaching it
 * afterwards.
 */
using dk.welvelio.Property;
using dk.dalvilix.Job;
using dk.dalvilix.Popup;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml;
using SentinelLib.Messages;
using dk.dalvilix.GUI;
using dk.dalvilix.Util;
using System.Drawing;
using Client.Properties;

namespace Sentinel
{
    public partial class ClientAdminstration : Form
    {
		/// <summary>
		/// Rebuilds and shows the singleton window. It is called both directly and as a queued
		/// action, takes synchRoot itself, and does nothing when there is no window.
		/// </summary>
		private static void ReShow()
		{
			lock (synchRoot)
			{
                if (singleton == null)
                {
                    return;
                }

                // Layout stays suspended while tab pages are removed and added again. The finally
                // resumes it on every path, including the early return after the option fetch.
                try
                {
                    singleton.SuspendLayout();
					
					singleton.WindowState = FormWindowState.Normal;
					// Places the window 20 pixels in from the right and bottom edges of the
					// working area of its screen. For example, a 1920-wide working area and a
					// 600-wide form give Left = 1920 - 20 - 600 = 1300.
					singleton.Left =
						System.Windows.Forms.Screen.FromControl(singleton).WorkingArea.Right - 20 - singleton.Width;
					singleton.Top =
						System.Windows.Forms.Screen.FromControl(singleton).WorkingArea.Bottom - 20 - singleton.Height;

					// Every top-level page is removed first, so the branches below add only the
					// pages that apply, and the order of those adds fixes the tab order.
					singleton.EnableSentinelButton.Visible = false;
					singleton.DisableSentinelButton.Visible = false;
					singleton.ClientAdministrationTabControl.TabPages.Remove(singleton.VentendeProjekterTabPage);

					singleton.ClientAdministrationTabControl.TabPages.Remove(singleton.VisningOgAendringsTabPage);
					// The sub-tabs of the view and edit page are removed as well; they are added
					// back only when consent is given.
					singleton.vis_Rediger_tabcontrol_R.Controls.Remove(singleton.project_tabpage_R);
					singleton.vis_Rediger_tabcontrol_R.Controls.Remove(singleton.diagnose_tabpage_R);
					singleton.vis_Rediger_tabcontrol_R.Controls.Remove(singleton.medicin_tabpage_R);
					singleton.vis_Rediger_tabcontrol_R.Controls.Remove(singleton.laboratorievaerdi_tabpage_R);
					singleton.vis_Rediger_tabcontrol_R.Controls.Remove(singleton.ydelses_tabpage_R);

					singleton.ClientAdministrationTabControl.TabPages.Remove(singleton.ProjekttilmeldingTabPage);
					singleton.ClientAdministrationTabControl.TabPages.Remove(singleton.RegelTilmeldingTabPage);

					singleton.ClientAdministrationTabControl.TabPages.Remove(singleton.SetupTabPage);
					singleton.ClientAdministrationTabControl.TabPages.Remove(singleton.OverfoerselTabPage);
					singleton.ClientAdministrationTabControl.TabPages.Remove(singleton.SystemSetupTabPage);
					singleton.ClientAdministrationTabControl.TabPages.Remove(singleton.PraksisSamtykkeTabPage);
					singleton.ClientAdministrationTabControl.TabPages.Remove(singleton.ProjektRegelTabPage);
					singleton.ClientAdministrationTabControl.TabPages.Remove(singleton.SupportTabPage);
					
					// With no ydernummer, only the system setup page is shown. Because
					// adminContext is set to opsaetning here, later calls keep taking this branch
					// until other code changes adminContext.
					if (singleton.Ydernr == null || singleton.adminContext == AdminContext.opsaetning)
					{
						singleton.ClientAdministrationTabControl.Controls.Add(singleton.SystemSetupTabPage);
						singleton.adminContext = AdminContext.opsaetning;
						
						singleton.ClientAdministrationTabControl.SelectedTab = singleton.SystemSetupTabPage;
						singleton.GemOverfoerselButton.Enabled = false;
					}
					else
					{
						// Consent is not known yet. The options are fetched and this method
						// returns without showing the window. SetYdernrOptioner then fills in
						// praksissamtykke and calls ReShow again. A failed fetch is shown, and
						// the window stays hidden.
						if (!singleton.praksissamtykke.HasValue)
						{
							singleton.client.HentYdernrOptioner(singleton.Ydernr, singleton).OnSuccess(
								(o, r) => { SetYdernrOptioner(r); }).OnError((o, e) => { dk.dalvilix.Status.StatusPopup.ShowError("Fejl", "Kunne ikke hente praksisoptioner"); });
							return;
						}
						else
						{
							// SetYdernrOptioner stores false when the answer has no consent value,
							// so a reply never leads back into another fetch.
							bool sam = singleton.praksissamtykke.Value;
							singleton.DisableSentinelButton.Visible = false;
							singleton.EnableSentinelButton.Visible = false;

							// The last-update labels are shown unless the local property holds
							// something other than "1"; a missing property counts as "1".
							singleton.visSidstOpdateret =
								Props.GetStr(Constants.localShowLastUpdatePropName, "1") == "1";
							singleton.sidstOpdateringLabel.Visible = singleton.visSidstOpdateret;
							singleton.SidsteOpdateringLabel.Visible = singleton.visSidstOpdateret;
							// The handler is called directly with a null sender and null args, so
							// that controls tied to the administrator checkbox follow the
							// unchecked state; the handler must therefore accept nulls.
							singleton.ClinicSetupIsAdministrator.Checked = false;
							singleton.ClinicSetupIsAdministrator_CheckedChanged(null, null);

							// With consent, the work pages are added in the order waiting
							// projects, view and edit, then project rules. Without consent, only
							// the consent page is offered.
							if (sam)
							{
								singleton.UpdateInfoSliderPanels();
								singleton.ClientAdministrationTabControl.Controls.Add(singleton
									.VentendeProjekterTabPage);
								singleton.vis_Rediger_tabcontrol_R.Controls.Add(singleton.project_tabpage_R);
								singleton.vis_Rediger_tabcontrol_R.Controls.Add(singleton.diagnose_tabpage_R);
								singleton.vis_Rediger_tabcontrol_R.Controls.Add(singleton.medicin_tabpage_R);
								singleton.vis_Rediger_tabcontrol_R.Controls.Add(singleton.laboratorievaerdi_tabpage_R);
								singleton.vis_Rediger_tabcontrol_R.Controls.Add(singleton.ydelses_tabpage_R);
								singleton.ClientAdministrationTabControl.TabPages.Add(singleton
									.VisningOgAendringsTabPage);
								singleton.ClientAdministrationTabControl.Controls.Add(singleton
									.ProjektRegelTabPage);
							}
							else
							{
								singleton.ClientAdministrationTabControl.Controls.Add(singleton
									.PraksisSamtykkeTabPage);
							}
							
							// Each update list is reset with no records; for diagnoses, setUD then
							// shows only the "Ingen diagnoser fundet" column.
							singleton.setUD(null);
							singleton.setUL(null);
							singleton.setUM(null);
							singleton.setUY(null);

							// The head label and the checkbox texts come from formats with
							// @ydernummer and @initialer placeholders, which
							// FormatContextRelatedString fills in.
							singleton.OverfoerselsHeadLabel.Text =
								singleton.FormatContextRelatedString(
									OpsaetningAfOverfoerselForYdernummerFormat);
							singleton.cbVisKunEgne_U.Text =
								singleton.FormatContextRelatedString(
									VisKunEgneManglendeRegistreringerFormat);
							singleton.cbVisKunEgne_R.Text = singleton.FormatContextRelatedString(
								VisKunEgneRegistreringerFormat);
							// A non-empty cpr ticks the filter box and enables its text box; a
							// null cpr shows as empty text in both cpr boxes.
							singleton.cbVisForCpr_U.Checked = singleton.cpr != null && singleton.cpr.Length > 0;
							singleton.textBoxCprNr_U.Enabled = singleton.cbVisForCpr_U.Checked;
							singleton.textBoxCprNr_R.Text = singleton.cpr ?? "";
							singleton.textBoxCprNr_U.Text = singleton.cpr ?? "";

							// Picks the starting tab: the consent page when consent is missing,
							// otherwise the page for adminContext. A context not listed here
							// leaves the selection as the tab control has it.
							if (!sam)
							{
								singleton.ClientAdministrationTabControl.SelectedTab =
									singleton.PraksisSamtykkeTabPage;
								singleton.ActiveControl = singleton.SamtykkeAgreedCheckBox;
							}
							else if (singleton.adminContext == AdminContext.ventende)
							{
								singleton.ClientAdministrationTabControl.SelectedTab =
									singleton.VentendeProjekterTabPage;
								singleton.ActiveControl = singleton.VenteProjekterListView;
							}
							else if (singleton.adminContext == AdminContext.tilmelding)
							{
								singleton.ClientAdministrationTabControl.SelectedTab =
									singleton.ProjektRegelTabPage;
							}
							else if (singleton.adminContext == AdminContext.udfyldte)
							{
								singleton.ClientAdministrationTabControl.SelectedTab =
									singleton.VisningOgAendringsTabPage;
								// The filled-in view ticks preview and loads finished projects;
								// the edit view below clears preview and runs the search instead.
								singleton.PreviewRegistreringerCheckBox.Checked = true;
								singleton.vis_Rediger_tabcontrol_R.SelectedTab = singleton.project_tabpage_R;
								singleton.getFinishProjects();
								singleton.ActiveControl = singleton.listViewUpdateProjects;
							}
							else if (singleton.adminContext == AdminContext.editering)
							{
								singleton.ClientAdministrationTabControl.SelectedTab =
									singleton.VisningOgAendringsTabPage;
								singleton.PreviewRegistreringerCheckBox.Checked = false;
								singleton.vis_Rediger_tabcontrol_R.SelectedTab = singleton.project_tabpage_R;
								singleton.Search_R();
								singleton.ActiveControl = singleton.listViewUpdateProjects;
							}

							// Starts the data loads for the shown ydernummer. The setup branch
							// skips this call and gets only update(true) below.
							singleton.update();
						}
					}
					
					singleton.update(true);
					// Setting TopMost around Activate brings the window in front of other windows
					// without leaving it always on top.
					singleton.TopMost = true;
					singleton.WindowState = FormWindowState.Normal;
					singleton.Visible = true;
					singleton.Activate();
					singleton.WindowState = FormWindowState.Normal;
					singleton.TopMost = false;
					
					singleton.StartOrStopDBACheck();
                }
                finally
                {
                    singleton.ResumeLayout();
                }
			}
		}

		/// <summary>
		/// Takes the ydernummer options returned by HentYdernrOptioner. An answer for a different
		/// ydernummer than the one shown is dropped, which covers a reply that arrives after the
		/// window has switched numbers.
		/// </summary>
		private static void SetYdernrOptioner(YdernrOptioner r)
		{
			lock (synchRoot)
			{
				if (singleton != null && singleton.Ydernr == r.Ydernr)
				{
					// The fields are copied inside a queued action, and ReShow is called from that
					// action, so the tab rebuild runs after this lock is released.
					singleton.Executer().AsyncExec(() =>
						{
							singleton.BenytterSentinel = r.BenytterSentinel;
							singleton.ReduceretInfo= r.ReduceretData;
							singleton.ReduceretInfoSidstAendret= r.ReduceretDataSidstAendret;
							singleton.ReduceretInfoSidstAendretAf = r.ReduceretDataSidstAendretAf;
							
							singleton.LokalDatabaseSidstSlettet = r.LokalDatabaseSidstSlettet;
							singleton.LokalDatabaseSidstSlettetAf = r.LokalDatabaseSidstSlettetAf;
							
							singleton.LokalDatabaseSidstSlettetUdfoert = r.LokalDatabaseSidstSlettetUdfoert;
							singleton.LokalDatabaseSidstSlettetIgang = r.LokalDatabaseSidstSlettetIgang;
							singleton.LokalDatabaseSidstSlettetFejl = r.LokalDatabaseSidstSlettetFejl;
							singleton.LokalDatabaseSidstSlettetProgress = r.LokalDatabaseSidstSlettetProgress;
							
							// A missing consent value counts as no consent, so ReShow shows the
							// consent page instead of fetching again.
							singleton.praksissamtykke = r.PraksisSamtykke ?? false;
							ReShow();
						});
				}
			}
		}

		
		/// <summary>
		/// Sets the three transfer-mode radio buttons from the Maade field of the node. When the
		/// field is absent, the configured default is used, and that default is 0 when unset. A
		/// value of 1 selects Intet, 2 selects PrProjekt, and every other value, such as 0 or 3,
		/// selects Alt.
		/// </summary>
		public void setATM(XmlNode actuelTransferMode)
		{
			switch (actuelTransferMode.Value("DataRecord/DataElements/DataElement/IntValue[../FieldName='Maade']",
				Props.GetInt(Constants.DefaultTransferModePropName, 0)))
			{
				case 1:
					OverfoerselAltButton.Checked = false;
					OverfoerselPrProjektButton.Checked = false;
					OverfoerselIntetButton.Checked = true;
					break;
				case 2:
					OverfoerselAltButton.Checked = false;
					OverfoerselPrProjektButton.Checked = true;
					OverfoerselIntetButton.Checked = false;
					break;
				default:
					OverfoerselAltButton.Checked = true;
					OverfoerselPrProjektButton.Checked = false;
					OverfoerselIntetButton.Checked = false;
					break;
			}
		}
		
		/// <summary>
		/// Fills the waiting-projects list from two kinds of child node: SentinelProject nodes give
		/// project definitions, and each ProjectData node gives one row.
		/// </summary>
		public void setWP(XmlNode waitingProjects)
		{
			ListView list = VenteProjekterListView;
			IComparer comparer = list.ListViewItemSorter;
			// The sorter is detached so that adding rows does not re-sort after each one; the
			// finally puts it back and sorts once.
			list.ListViewItemSorter = null;

			try
			{
				list.SuspendLayout();

				// update disables this list while it loads; filling the list enables it again.
				list.Enabled = true;
				// Clear drops the columns as well as the items, so the columns are added again on
				// every fill.
				list.Clear();
				list.View = View.Details;
				list.LabelEdit = false;
				list.AllowColumnReorder = false;
				list.CheckBoxes = false;
				list.FullRowSelect = true;
				list.GridLines = false;
				list.Sorting = SortOrder.Ascending;
				list.Columns.Add("Trigget", 120, HorizontalAlignment.Left);
				list.Columns.Add("Projekt", 120, HorizontalAlignment.Left);
				list.Columns.Add("Cpr", 80, HorizontalAlignment.Left);
				list.Columns.Add("Fornavn", 80, HorizontalAlignment.Left);
				list.Columns.Add("Efternavn", 80, HorizontalAlignment.Left);
				list.Columns.Add("Initial", 40, HorizontalAlignment.Left);
					
				// Definitions are keyed by ProjectName, which must be unique within one answer
				// because Hashtable.Add throws on a duplicate key. A node without a name is stored
				// under the empty string.
				SentinelProjectsWaiting = new Hashtable();

				XmlNodeList waitingProjectList = waitingProjects.Nodes("SentinelProject");
				if (waitingProjectList != null)
				{
					foreach (XmlNode project in waitingProjectList)
					{
						string projectName =
							project.Value("ProjectDefinition/ProjectName", "");
						SentinelProjectsWaiting.Add(projectName, project);
						
					}
				}

				waitingProjectList = waitingProjects.Nodes("ProjectData");

				// Without ProjectData nodes, the list stays empty with its columns, and the
				// finally still restores the sorter.
				if (waitingProjectList == null) return;
				foreach (XmlNode projectanswer in waitingProjectList)
				{
					string projectname = projectanswer.Value(
						"ProjectAnswer/DataRecords/DataRecord/TableName", "");
					// The row's table name is looked up among the definitions to find its visible
					// name. With no match, or no visible name, the table name itself is shown.
					XmlNode project = (XmlNode)SentinelProjectsWaiting[projectname];
					if (project != null)
					{
						projectname = project.Value("ProjectDefinition/ProjectVisibleName", projectname);
					}
					
					// A row without a Trigget time shows the current time.
					DateTime trigget =
						projectanswer.Value(
							"ProjectAnswer/DataRecords/DataRecord/DataElements/DataElement/DateTimeValue[../FieldName='Trigget']",
							DateTime.Now);
					string cpr = projectanswer.Value(
						"Stamdata/DataRecords/DataRecord/DataElements/DataElement/StringValue[../FieldName='Cpr']", "");
					string fornavn =
						projectanswer.Value(
							"Stamdata/DataRecords/DataRecord/DataElements/DataElement/StringValue[../FieldName='Fornavn']",
							"");
					string efternavn =
						projectanswer.Value(
							"Stamdata/DataRecords/DataRecord/DataElements/DataElement/StringValue[../FieldName='Efternavn']",
							"");
					string initialer =
						projectanswer.Value(
							"ProjectAnswer/DataRecords/DataRecord/DataElements/DataElement/StringValue[../FieldName='Initialer']",
							"");

					// The time is written year first on a 24-hour clock, so text order in the
					// first column matches time order.
					ListViewItem row = new ListViewItem(trigget.ToString("yyyy-MM-dd HH':'mm':'ss"));
					// The whole ProjectData node is kept in Tag, so each row carries its source
					// node.
					row.Tag = projectanswer;
					row.SubItems.Add(projectname);
					row.SubItems.Add(cpr);
					row.SubItems.Add(fornavn);
					row.SubItems.Add(efternavn);
					row.SubItems.Add(initialer);
					list.Items.Add(row);
				}
			}
			finally
			{
				if (comparer != null)
				{
					list.ListViewItemSorter = comparer;
					list.Sort();
				}
				list.ResumeLayout();
			}
		}

		/// <summary>
		/// Reloads waiting projects, signed-up projects, the last-update time, the transfer mode
		/// and the rules for the current ydernummer and initials. The possible-projects list is
		/// only cleared here.
		/// </summary>
		private void update()
		{
			VenteProjekterListView.Enabled = false;
			getWaitingProjects(Ydernr, Initialer, true);

			TilmeldteProjecterListView.Clear();
			getProjects(Ydernr, Initialer);

			MuligeProjecterListView.Clear();

			updateSidsteOpdatering();
			
			// The transfer mode is not fetched for a null or empty ydernummer, so the radio
			// buttons keep their earlier state.
			if (Ydernr != null && Ydernr.Length > 0)
			{
				getActuelTransferMode(Ydernr);
			}

			updateRegler();

		}

		private string FormatContextRelatedString(string format)
		{
			format = format.Replace("@ydernummer", "{0}").Replace("@initialer", "{1}");
			return string.Format(format,
				Ydernr ?? "???", Initialer ?? "???");
		}

		/// <summary>
		/// Applies showSliderInfoPanels to the three info panels and their buttons: shown panels
		/// get the Collapse image, and hidden ones get Expand.
		/// </summary>
		private void UpdateInfoSliderPanels()
		{
			InfoVentendeRegistreringerSliderPanel.Visible = showSliderInfoPanels;
			InfoVisningOgAendringsSliderPanel.Visible = showSliderInfoPanels;
			InfoProjektRegelSliderPanel.Visible = showSliderInfoPanels;
			InfoVentendeRegistreringerSliderButton.Image =
				showSliderInfoPanels ? Resources.Collapse : Resources.Expand;
			InfoVisningOgAendringsSliderButton.Image =
				showSliderInfoPanels ? Resources.Collapse : Resources.Expand;
			InfoProjektRegelSliderButton.Image = showSliderInfoPanels ? Resources.Collapse : Resources.Expand;		
		}

		/// <summary>
		/// Stores the given visibility and applies it to all three panels.
		/// </summary>
		private void UpdateInfoSliderPanels(bool visible)
		{
			showSliderInfoPanels = visible;
			UpdateInfoSliderPanels();
		}

		/// <summary>
		/// Flips the shared flag, so all three panels open or close together.
		/// </summary>
		private void SwitchInfoSliderPanels()
		{
			showSliderInfoPanels = !showSliderInfoPanels;
			UpdateInfoSliderPanels();
		}



		

		/// <summary>
		/// Reads the remote last-update time without blocking and writes it to the label once it
		/// arrives. DateTime.MinValue, the default when nothing is stored, shows as an empty label.
		/// A read error shows "Kunne ikke læses" and queues a call that creates the remote log and
		/// properties. Nothing happens while the labels are hidden.
		/// </summary>
		private void updateSidsteOpdatering()
		{
            if (visSidstOpdateret)
            {
                Props.GetDateTimeAsync("Remote", Constants.lastSuccessFullUpdatePropName, DateTime.MinValue)
                    .finished += (sender, sidsteopdatering, exception) =>
                        {
                            Action a = () =>
                                {
                                    if (exception == null)
                                    {
                                        if (sidsteopdatering == DateTime.MinValue)
                                        {
                                            SidsteOpdateringLabel.Text =
                                                "";
                                        }
                                        else
                                        {
                                            SidsteOpdateringLabel.Text =
                                                sidsteopdatering.ToString("yyyy-MM-dd HH':'mm':'ss");
                                        }
                                    }
                                    else
                                    {
                                        SidsteOpdateringLabel.Text = "Kunne ikke læses";
                                        this.Executer().AsyncExec(() => client.CreateRemoteLogAndPropertiesAsync());
                                    }
	                            };
                            // The label is changed only inside an action queued on the form's
                            // executer, not in the completion handler itself.
                            this.Executer().AsyncExec(a);
                        };
            }
		}
		/// <summary>
		/// The static entry points below lock synchRoot and do nothing when no window exists; this
		/// one reloads all data.
		/// </summary>
		public static void refresh()
		{
            lock(synchRoot)
			{
                if (singleton != null) {
                    singleton.update();
                }
			}
		}

		/// <summary>
		/// Reloads only the update-projects view.
		/// </summary>
		public static void refreshFinish()
		{
            lock (synchRoot)
			{
                if (singleton != null)
				{
					singleton.updateUP();
				}
			}
		}

		public static void refreshSidsteOpdatering()
		{
			lock (synchRoot)
			{
				if (singleton != null)
				{
					singleton.updateSidsteOpdatering();
				}
			}
		}

		/// <summary>
		/// Stores the uses-Sentinel flag only for the shown ydernummer, and only when it changes;
		/// null, true and false are three distinct values here. A change queues ReShow, which runs
		/// after this lock is released and then takes the lock again.
		/// </summary>
		public static void setYdernrBenytterSentinel(string ydernummer, bool? benytterSentinel)
		{
			lock (synchRoot)
			{
				if (singleton != null && singleton.Ydernr == ydernummer)
				{
					if (singleton.benytterSentinel != benytterSentinel)
					{
						singleton.benytterSentinel = benytterSentinel;
						singleton.Executer().AsyncExec(ReShow);
					}
				}
			}
		}

		//Denne metode gør det muligt for andre klasser at skjule singletonen 
		//dvs De kalder denne metode i stedet for at sætte singletonen til null

		public static void DoHide()
		{
			lock (synchRoot)
			{
				if (singleton != null)
				{
					// Closing the window and clearing singleton both happen in the queued action,
					// so until that action runs, other static calls still reach the window.
					singleton.Executer().AsyncExec(
						() =>
						{
							// Checked again because the window may already be gone when the action
							// runs.
							if (singleton != null)
							{
								singleton.Close();
							}
							singleton = null;
						});
				
				}
			}
		}

		/// <summary>
		/// Copies the reduced-data state for the shown ydernummer only, through a queued action; no
		/// ReShow follows.
		/// </summary>
		public static void setYdernrBenytterReduceretData(string ydernummer, DateTime? sidstandret, string sidstandretaf,
			bool? benytterreduceretdata)
		{
			lock(synchRoot)
			{
				if (singleton != null && singleton.Ydernr == ydernummer)
				{
					singleton.Executer().AsyncExec(() =>
						{
							singleton.ReduceretInfo = benytterreduceretdata;
							singleton.ReduceretInfoSidstAendret = sidstandret;
							singleton.ReduceretInfoSidstAendretAf = sidstandretaf;
						});
				}
			}
		}

		/// <summary>
		/// Uses the same pattern for the local-database deletion state: a different ydernummer is
		/// ignored, and the queued action sets the six values later.
		/// </summary>
		public static void setYdernrSlettetLokalDatabase(string ydernummer, DateTime? sidstslettet, string sidstslettetaf, bool? udfoert, bool? igang, bool? fejl, double? progress)
		{
			lock (synchRoot)
			{
				if (singleton != null && singleton.Ydernr == ydernummer)
				{
					singleton.Executer().AsyncExec(() =>
					{
						singleton.LokalDatabaseSidstSlettet = sidstslettet;
						singleton.LokalDatabaseSidstSlettetAf = sidstslettetaf;
						singleton.LokalDatabaseSidstSlettetUdfoert = udfoert;
						singleton.LokalDatabaseSidstSlettetIgang = igang;
						singleton.LokalDatabaseSidstSlettetFejl = fejl;
						singleton.LokalDatabaseSidstSlettetProgress = progress;
					});
				}
			}
		}

		/// <summary>
		/// Unlike the setters above, this method and the two after it call into the window directly
		/// on the calling thread while the lock is held.
		/// </summary>
		public static void setWaitingProjects(XmlNode waitingProjects)
		{
            lock (synchRoot)
			{
                if (singleton != null) {
                    singleton.setWP(waitingProjects);
				}
			}
		}


		public static void setActuelTransferMode(XmlNode actuelTransferMode)
		{
            lock (synchRoot)
			{
				if (singleton != null)
				{
					singleton.setATM(actuelTransferMode);
				}
			}
		}

		public static void setProjectsForUpdate(XmlNode updateProjects)
		{
            lock (synchRoot)
			{
				if (singleton != null)
				{
					singleton.setUP(updateProjects);
				}
			}
		}


		/// <summary>
		/// Shows a single "Søger ..." column with no rows while a search runs. The selection
		/// handler is then called directly with null args so that it sees the cleared list; it must
		/// accept a null event argument.
		/// </summary>
		private void setUP_Searching()
		{
			ListView list = listViewUpdateProjects;
			list.ListViewItemSorter = null;
			try
			{
				list.SuspendLayout();
				list.Clear();
				list.Columns.Add("Søger ...", 400, HorizontalAlignment.Left);
			}
			finally
			{
				list.ResumeLayout();
				listViewUpdateProjects_ItemSelectionChanged(list, null);
			}
		}
		/// <summary>
		/// Gives the diagnoses list the same searching placeholder and handler call.
		/// </summary>
		private void setUD_Searching()
		{
		    ListView list = UpdateDiagnoserListView;
		    list.ListViewItemSorter = null;
		    try
		    {
		        list.SuspendLayout();
		        list.Clear();
		        list.Columns.Add("Søger ...", 400, HorizontalAlignment.Left);
		    }
		    finally
		    {
		        list.ResumeLayout();
		        UpdateDiagnoserListView_SelectedIndexChanged(list, null);
		    }
		}

        
		/// <summary>
		/// Fills the diagnoses list from the records. Null or empty input gives a single "Ingen
		/// diagnoser fundet" column and no rows; ReShow passes null to reset the list this way.
		/// </summary>
		private void setUD(DataRecords dataRecords)
        {
            ListView list = UpdateDiagnoserListView;
            IComparer comparer = list.ListViewItemSorter;
            list.ListViewItemSorter = null;
            try
            {
                list.SuspendLayout();
                list.Clear();

                list.Enabled = true;
                list.View = View.Details;
                list.LabelEdit = false;
                list.AllowColumnReorder = false;
                list.CheckBoxes = false;
                list.FullRowSelect = true;
                list.GridLines = false;
                list.Sorting = SortOrder.Ascending;

                if (dataRecords != null && dataRecords.Count > 0)
                {
                    list.Columns.Add("Datotid", 120, HorizontalAlignment.Left);
                    list.Columns.Add("ICPC", 40, HorizontalAlignment.Left);
                    list.Columns.Add("ICPC Tekst", 200, HorizontalAlignment.Left);
                    list.Columns.Add("ICD10", 50, HorizontalAlignment.Left);
                    list.Columns.Add("ICD10 Tekst", 200, HorizontalAlignment.Left);
                    list.Columns.Add("Cpr", 80, HorizontalAlignment.Left);
                    list.Columns.Add("Initial", 40, HorizontalAlignment.Left);
                    list.Columns.Add("Slettet", 40, HorizontalAlignment.Left);
                    list.Columns.Add("Godkendt", 120, HorizontalAlignment.Left);
                    list.Columns.Add("jf. regel", 60, HorizontalAlignment.Left);

                    foreach (DataRecord record in dataRecords)
                    {
                        // The time falls back from HaendelsesTidspunkt to Opdateret when the first
                        // gives null or empty text.
                        string dt = record.getData("HaendelsesTidspunkt").getasstring("yyyy-MM-dd HH':'mm':'ss");
                        if (string.IsNullOrEmpty(dt)) {
                            dt = record.getData("Opdateret").getasstring("yyyy-MM-dd HH':'mm':'ss");
                        }
                        ListViewItem row = new ListViewItem(dt);
                        row.Tag = record;
                        row.SubItems.Add(record.getData("IcpcKode").getasstring());
                        row.SubItems.Add(record.getData("KodeBetydning").getasstring());
                        row.SubItems.Add(record.getData("Icd10Kode").getasstring());
                        row.SubItems.Add(record.getData("Icd10KodeBetydning").getasstring());
                        row.SubItems.Add(record.getData("Cpr").getasstring());
                        row.SubItems.Add(record.getData("Initialer").getasstring());
                        // The deletion flag is shown as Ja or Nej rather than as a boolean.
                        string slettet = record.getData("Slettet").asbool ? "Ja" : "Nej";
                        row.SubItems.Add(slettet);
                        row.SubItems.Add(record.getData("SynkGodkendtTidspunkt").getasstring("yyyy-MM-dd HH':'mm':'ss"));
                        row.SubItems.Add(record.getData("SynkGodkendtRegel").getasstring());
                        list.Items.Add(row);

                    }

                    // Returning here skips the empty-result column; the finally still restores the
                    // sorter and runs the selection handler.
                    return;
                }

                list.Columns.Add("Ingen diagnoser fundet", 400, HorizontalAlignment.Left);
            }
            finally
            {
                if (comparer != null)
                {
                    list.ListViewItemSorter = comparer;
                    list.Sort();
                }
                list.ResumeLayout();
                UpdateDiagnoserListView_SelectedIndexChanged(list, null);
            }
        }

		/// <summary>
		/// Gives the services list the same searching placeholder and handler call.
		/// </summary>
		private void setUY_Searching()
		{
		    ListView list = UpdateYdelserListView;
		    list.ListViewItemSorter = null;
		    try
		    {
		        list.SuspendLayout();
		        list.Clear();
		        list.Columns.Add("Søger ...", 400, HorizontalAlignment.Left);
		    }
		    finally
		    {
		        list.ResumeLayout();
		        UpdateYdelserListView_SelectedIndexChanged(list, null);
		    }
		}
    }
}
