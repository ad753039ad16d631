/*
 * Builds the rule and project lists on the client administration form from client queries, shows
 * the description of the selected entry, and forwards the local-database, consent and
 * project-enrolment buttons to client calls guarded by Ydernr and Initialer. A WinForms timer,
 * started and stopped by StartOrStopDBACheck whenever visibility, the selected tab or the consent
 * checkbox changes, polls InternalServices.ExternYdernr2Databehandleraftaler until it reports
 * true. Static PraksisSamtykke reaches the open form through singleton under synchRoot. Typing a
 * key sequence reveals a support tab whose buttons fetch rules and remote properties.
 */
namespace Sentinel
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Data;
  using System.Diagnostics;
  using System.Drawing;
  using System.Drawing.Printing;
  using System.Linq;
  using System.Windows.Forms;

  using dk.dalvilix.Forms.Components;
  using dk.dalvilix.MessageBoxs;
  using dk.dalvilix.Popup;
  using dk.dalvilix.Status;
  using dk.dalvilix.GUI;
  using dk.dalvilix.Job;
  using dk.dalvilix.Util;
  using dk.welvelio.Property;
  using DALVILIX.Common.Services;
  using dk.dalvilix.sentinel.Models.SentinelSchema;

  /// <summary>
  /// Character constants that FormatText substitutes for the escape sequences it finds in stored
  /// rule and project texts.
  /// </summary>
  public class Chars
	{
		public static char tab = '\t';
		public static char cr = '\r';
		public static char lf = '\n';
		public static string newline = Environment.NewLine;
		public static char space = ' ';
	}
  public partial class ClientAdminstration : Form
  {

    /// <summary>
    /// The form instance that static PraksisSamtykke and the support-tab handlers act on;
    /// PraksisSamtykke reads it under synchRoot.
    /// </summary>
    private static ClientAdminstration singleton = null;
    private static object synchRoot = new object();
    private static bool showSliderInfoPanels = true;

		/// <summary>
		/// Letters and digits typed so far in SecretKey_Click; any other key empties it.
		/// </summary>
		private string pressedWord { get; set; }

    /// <summary>
    /// Asks for the non-enrolled rules (false) first and, only when that succeeds, for the enrolled
    /// rules (true), so SetSupportRegler receives both sets together. If either query fails an
    /// error popup is shown and the list stays empty.
    /// </summary>
    private void HentReglerSupport()
    {
      RegelDescriptionTextBox.Clear();

      // Cleared before the Ydernr check, so with no Ydernr the list ends up empty.
      SupportSynkReglerListView.Clear();
      if( !string.IsNullOrEmpty(Ydernr) )
      {
        client.QueryRegler(Ydernr, false, // Ikke tilmeldte
        this)
        .OnSuccess((om, mulige) => {
          client.QueryRegler(Ydernr, true, // Tilmedelte
          this)
          .OnSuccess((ot, tilmeldte) => {
            SetSupportRegler(mulige, tilmeldte);
          }
          )
          .OnError((o, e) => {
            StatusPopup.ShowError("Fejl", "Kunne ikke hente tilmeldte regler");
          }
         );
        }
       )
        .OnError((o, e) =>
        {
          StatusPopup.ShowError("Fejl", "Kunne ikke hente mulige regler");
        }
        );
      }
    }

    /// <summary>
    /// tilmeldte holds enrolled rules (checked, green) and mulige the others. Sorting is ascending
    /// by rule name, so the two groups mix in the final order.
    /// </summary>
    private void SetSupportRegler(DataRecords mulige, DataRecords tilmeldte)
    {
      var lv = SupportSynkReglerListView;
      try
      {
        // ResumeLayout sits in finally so layout resumes even if reading a record's fields throws.
        lv.SuspendLayout();
        // ListView.Clear also removes the columns, which is why they are added again on each call.
        lv.Clear();
        lv.View = View.Details;
        lv.LabelEdit = false;
        lv.AllowColumnReorder = false;
        lv.CheckBoxes = true;
        lv.FullRowSelect = true;
        lv.GridLines = false;
        lv.Sorting = SortOrder.Ascending;

        lv.Columns.Add("Regel navn", 300, HorizontalAlignment.Left);
        lv.Columns.Add("Id", 60, HorizontalAlignment.Left);

        foreach (var r in tilmeldte)
        {
          var regelNavn = r.getData("Navn").asstring;
          // Sorting works on the item text only, so the Id column never affects the order.
          var regelId = r.getData("S_Id").asint.ToString();
          var item = new ListViewItem(regelNavn);
          item.BackColor = Color.LightGreen;
          item.Checked = true;
          item.SubItems.Add(regelId);
          // The record is kept in Tag so selection handlers can read its fields back.
          item.Tag = r;
          lv.Items.Add(item);
        }

        foreach (var r in mulige)
        {
          var regelNavn = r.getData("Navn").asstring;
          var regelId = r.getData("S_Id").asint.ToString();
          var item = new ListViewItem(regelNavn);
          item.Checked = false;
          item.SubItems.Add(regelId);
          item.Tag = r;
          lv.Items.Add(item);
        }
      }
      finally
      {
        lv.ResumeLayout();
      }

    }

    /// <summary>
    /// Fills TilmeldteReglerListView with one row per record, name then id, without checkboxes; Tag
    /// holds the DataRecord that UpdateTilmeldteReglerDescription casts back.
    /// </summary>
    private void SetTilmeldteRegler(DataRecords r)
    {
      var lv = TilmeldteReglerListView;
      try
      {
        lv.SuspendLayout();
        lv.Clear();
        lv.View = View.Details;
        lv.LabelEdit = false;
        lv.AllowColumnReorder = false;
        lv.CheckBoxes = false;
        lv.FullRowSelect = true;
        lv.GridLines = false;
        lv.Sorting = SortOrder.Ascending;

        lv.Columns.Add("Regel navn", 300, HorizontalAlignment.Left);
        lv.Columns.Add("Id", 60, HorizontalAlignment.Left);

        foreach (var record in r)
        {
          var regelNavn = record.getData("Navn").asstring;
          var regelId = record.getData("S_Id").asint.ToString();
          var item = new ListViewItem(regelNavn);
          item.SubItems.Add(regelId);
          item.Tag = record;
          lv.Items.Add(item);
        }

      }
      finally
      {
        lv.ResumeLayout();
      }

    }

    /// <summary>
    /// Same layout as SetTilmeldteRegler, for MuligeReglerListView; UpdateMuligeReglerDescription
    /// depends on each Tag being a DataRecord.
    /// </summary>
    private void SetMuligeRegler(DataRecords r)
    {
      var lv = MuligeReglerListView;
      try
      {
        lv.SuspendLayout();
        lv.Clear();
        lv.View = View.Details;
        lv.LabelEdit = false;
        lv.AllowColumnReorder = false;
        lv.CheckBoxes = false;
        lv.FullRowSelect = true;
        lv.GridLines = false;
        lv.Sorting = SortOrder.Ascending;

        lv.Columns.Add("Regel navn", 300, HorizontalAlignment.Left);
        lv.Columns.Add("Id", 60, HorizontalAlignment.Left);
        
        foreach (var record in r)
        {
          var regelNavn = record.getData("Navn").asstring;
          var regelId = record.getData("S_Id").asint.ToString();
          var item = new ListViewItem(regelNavn);
          item.SubItems.Add(regelId);
          item.Tag = record;
          lv.Items.Add(item);
        }
      }
      finally
      {
        lv.ResumeLayout();
      }

    }

    private void MuligeReglerListView_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateMuligeReglerDescription();
    }

    /// <summary>
    /// Rebuilds the description box from every selected row: name, formatted description, a line of
    /// underscores and a blank line. With nothing selected the box stays empty.
    /// </summary>
    private void UpdateMuligeReglerDescription()
    {
      var lv = MuligeReglerListView;

      RegelDescriptionTextBox.Clear();
      foreach (ListViewItem item in lv.SelectedItems)
      {
        var record = (DataRecord)item.Tag;
        var regelNavn = record.getData("Navn").asstring;
        var regelbeskrivelse = FormatText(record.getData("Beskrivelse").asstring);
        RegelDescriptionTextBox.AppendText(regelNavn + Environment.NewLine + regelbeskrivelse + Environment.NewLine +"_________________________________________"+Environment.NewLine+Environment.NewLine);
      }
    }

    /// <summary>
    /// Turns the literal two-character sequences backslash-n, backslash-t and backslash-s into a
    /// newline, a tab and a space. For example the stored text a\nb becomes a, a line break, then
    /// b; null becomes an empty string.
    /// </summary>
    private string FormatText(string p)
    {
      if (p == null)
        return "";
      return p.Replace("\\n", Chars.newline).Replace("\\t", Chars.tab + "").Replace("\\s",Chars.space + "");
    }

    private void TilmeldteReglerListView_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateTilmeldteReglerDescription();
    }

    private void UpdateTilmeldteReglerDescription()
    {
      var lv = TilmeldteReglerListView;

      RegelDescriptionTextBox.Clear();
      foreach (ListViewItem item in lv.SelectedItems)
      {
        var record = (DataRecord)item.Tag;
        var regelNavn = record.getData("Navn").asstring;
        var regelbeskrivelse = FormatText(record.getData("Beskrivelse").asstring);
        // The "Tilmeldt: " prefix is what tells an enrolled rule's text apart from a possible
        // rule's text in the shared box.
        RegelDescriptionTextBox.AppendText("Tilmeldt: "+ regelNavn + Environment.NewLine + regelbeskrivelse + Environment.NewLine + "_________________________________________" + Environment.NewLine + Environment.NewLine);
      }
    }

    /// <summary>
    /// Entering either list refreshes the shared box, so it always shows the selection of the list
    /// under the mouse.
    /// </summary>
    private void TilmeldteReglerListView_MouseEnter(object sender, EventArgs e)
    {
      UpdateTilmeldteReglerDescription();
    }

    private void MuligeReglerListView_MouseEnter(object sender, EventArgs e)
    {
      UpdateMuligeReglerDescription();
    }

    private void PraksisOpsaetningHeadLabel_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// The reduce options and the finish button can only be used while the administrator checkbox
    /// is checked.
    /// </summary>
    private void ClinicSetupIsAdministrator_CheckedChanged(object sender, EventArgs e)
    {
      ReduceSentinelOptionsGroupbox.Enabled = ClinicSetupIsAdministrator.Checked;
      ReduceSentinelOptionsFinished.Enabled = ClinicSetupIsAdministrator.Checked;
    }

    private void DeleteLocalDatabaseButton_Click(object sender, EventArgs e)
    {
      if( !string.IsNullOrEmpty(Ydernr) && !string.IsNullOrEmpty(Initialer))
      {
        StatusPopup.HideStatus();
        // Button2 (No) is the default button, so pressing Enter does not delete.
        var svar = MessageBoxEx.ShowWarning(this,"Sletningen er permanent og kan ikke fortrydes. \n\nEr du sikker på at du vil slette lokaldatabasen?","Slet lokal database.", MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2);
        if( DialogResult.Yes == svar)
        {
          client.DeleteLocalDatabase(Ydernr, Initialer)
          .OnSuccess((s, result) =>
          {
            // Success only means the deletion was started, which is what the message says.
            StatusPopup.ShowInformation("Sletning af lokal database", "Sletning af databasen er sat igang. Det kan tage lidt tid, men når den er færdig vil datoen for sidste sletning blive opdateret!", 10);
          }
          )
          .OnError((s, exception) =>
          {
            StatusPopup.ShowError("Sletning af lokal database", "Der skete en fejl, sletning af databasen kunne ikke sættes igang, prøv igen senere!", 10);
          }
          );
        }
      }
    }

    /// <summary>
    /// Sets the reduced-storage flag to true only after the warning is confirmed;
    /// StoreAllButton_Click sets it back to false without asking.
    /// </summary>
    private void StoreReducedInfoButton_Click(object sender, EventArgs e)
    {
      if( !string.IsNullOrEmpty(Ydernr) && !string.IsNullOrEmpty(Initialer))
      {
        StatusPopup.HideStatus();
        var result = MessageBoxEx.ShowWarning(this, "Når dette vælges, gemmes der fremover kun data lokalt relateret til de popups som  praksis tilmeldes. Der vil således fra tilmeldingen til en ny popup eller ved ændring af datagrundlaget for en obligatorisk indberetning gå en rum tid inden sentinel kan forudfylde data for det/de pågældende popups, da der ikke længere er adgang til data registreret før tilmelding og en patient bliver inkluderet.\n\nEr du sikker på at du vil reducere informationen i lokaldatabasen?", "Reduceret information i lokaldatabasen.", MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2);
        if (DialogResult.Yes == result)
        {
          client.SetGemReduceretInfoILokalDatabase(Ydernr, Initialer, true);
        }
      }
    }

    private void StoreAllButton_Click(object sender, EventArgs e)
    {
      if (!string.IsNullOrEmpty(Ydernr) && !string.IsNullOrEmpty(Initialer))
      {
        client.SetGemReduceretInfoILokalDatabase(Ydernr, Initialer, false);
      }
    }

    private void SamtykkeGaelderLabel_Click(object sender, EventArgs e)
    {

    }

    private void ReduceSentinelOptionsFinished_Click(object sender, EventArgs e)
    {
      if (!string.IsNullOrEmpty(Ydernr) && !string.IsNullOrEmpty(Initialer))
      {
        // Marks the practice setup as done for this Ydernr and Initialer.
        client.SaetPraksisOpsaetningUdfoert(Ydernr, Initialer, true);
      }
    }

    private void HjaelpPraksisOpsaetning_MouseEnter(object sender, EventArgs e)
    {
      // Hovering shows the help text in the status popup and leaving hides it again.
      StatusPopup.ShowInformation("Vis hjælp",HjaelpPraksisOpsaetning);
    }

    private void HjaelpPraksisOpsaetning_MouseLeave(object sender, EventArgs e)
    {
      StatusPopup.HideStatus();
    }

    private void HjaelpPraksisOpsaetning_Click(object sender, EventArgs e)
    {
      Process.Start(Constants.Address.PraksisOpsaetningPDFUrl);
    }

    private void SamtykkeAgreedCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      // Saving consent is only possible while the checkbox is checked; the checkbox also decides
      // whether polling runs.
      SamtykkeGemBtn.Enabled = SamtykkeAgreedCheckBox.Checked;
      StartOrStopDBACheck();
    }

    /// <summary>
    /// The one place that decides whether polling runs. On stop the signed panel is hidden as well,
    /// so it never stays visible while its state is not being checked.
    /// </summary>
    private void StartOrStopDBACheck()
    {
      if (ShouldCheckDBA())
      {
        EnsureDBATimerStarted();
      }
      else
      {
        EnsureDBATimerStopped();
        HarUnderskrevetDBAPanel.Visible = false;
      }
    }

    /// <summary>
    /// A new timer first fires after 1000 ms. If one exists already its interval is reset to 1000
    /// so the next check comes soon after the condition is met again.
    /// </summary>
    private void EnsureDBATimerStarted()
    {
      if (checkDBATimer == null)
      {
        checkDBATimer = new Timer();
        checkDBATimer.Interval = 1000;
        checkDBATimer.Tick += new EventHandler(DBATimer_Tick);
        checkDBATimer.Start();
      }
      else
        checkDBATimer.Interval = 1000;
    }

    /// <summary>
    /// The field is set to null so the next EnsureDBATimerStarted creates a new timer.
    /// </summary>
    private void EnsureDBATimerStopped()
    {
      if (checkDBATimer != null)
      {
        checkDBATimer.Stop();
        checkDBATimer = null;
      }
    }

    private void DBATimer_Tick(object sender, EventArgs e)
    {
      // After the first tick the interval grows to 5000, so the service is checked after 1 s and
      // then every 5 s.
      if (checkDBATimer != null)
        checkDBATimer.Interval = 5000;
      CheckHarUnderskrevetNyesteDBA();
    }


    /// <summary>
    /// Checks ShouldCheckDBA again because the tab or the checkbox may have changed since the tick.
    /// The service call runs on JobQueue.Default and both callbacks are delivered through
    /// this.Executer().
    /// </summary>
    private void CheckHarUnderskrevetNyesteDBA()
    {
      if (ShouldCheckDBA())
      {
        JobQueue.Default.AsyncExec<bool?>(() => { return InternalServices.ExternYdernr2Databehandleraftaler(this.Ydernr, false); },
          true)
          .OnSuccess((s, underskrevet) =>
          {
            // A null answer counts as not signed; a true answer shows the panel and ends polling.
            HarUnderskrevetDBAPanel.Visible = underskrevet.GetValueOrDefault();
            if (underskrevet.GetValueOrDefault())
              EnsureDBATimerStopped();
          }, this.Executer())
         .OnError((o, e) =>
         {
           // On error the panel is hidden but the timer keeps running, so the check is tried again
           // on the next tick.
           HarUnderskrevetDBAPanel.Visible = false;
         }
        , this.Executer());
      }
      else
        EnsureDBATimerStopped();
    }

    private bool ShouldCheckDBA()
    {
      // All four must hold: the form is visible, the consent tab is selected, the consent checkbox
      // is checked and Ydernr is not blank.
      return Visible && ClientAdministrationTabControl.SelectedTab == PraksisSamtykkeTabPage && SamtykkeAgreedCheckBox.Checked && !Ydernr.IsNullOrWhitespace();
    }

    private void SamtykkeGemBtn_Click(object sender, EventArgs e)
    {
      if (!string.IsNullOrEmpty(Ydernr) && !string.IsNullOrEmpty(Initialer))
      {
        client.GemPraksisSamtykke(Ydernr, Initialer, true);
      }
    }

    public static void PraksisSamtykke(string ydernummer, bool? samtykke)
    {
      lock (synchRoot)
      {
        // Acts only when a form is open for the same ydernummer and the value really changed; null
        // and false count as different values. ReShow is queued through the form's executer rather
        // than called inside the lock.
        if ((singleton != null) && (singleton.Ydernr == ydernummer) && (singleton.praksissamtykke != samtykke))
        {
          singleton.praksissamtykke = samtykke;
          singleton.Executer().AsyncExec(new Action(ReShow), false);
        }
      }
    }

    /// <summary>
    /// All three slider buttons call the same toggle.
    /// </summary>
    private void InfoProjektRegelSliderButton_Click(object sender, EventArgs e)
    {
      SwitchInfoSliderPanels();
    }

    private void InfoVentendeRegistreringerSliderButton_Click(object sender, EventArgs e)
    {
      SwitchInfoSliderPanels();
    }

    private void InfoVisningOgAendringsSliderButton_Click(object sender, EventArgs e)
    {
      SwitchInfoSliderPanels();
    }

    private void StartSynkButton_Click(object sender, EventArgs e)
    {
      // Waits on Result of StartSynk; zero is taken as sent, any other value as failure.
      var result = client.StartSynk().Result;
      if (result == 0)
      {
        StatusPopup.ShowInformation("Information", "Synkroniseringsanmodning er sendt til Lokal Server");
      }
      else
      {
        StatusPopup.ShowError("Fejl", "Kunne ikke sende SyncronizeWithCentralServer til Lokal Server");
      }
    }

    /// <summary>
    /// Builds a word from KeyCode values cast to char. Letter keys give upper-case codes, hence the
    /// ToLower before comparing.
    /// </summary>
    private void SecretKey_Click(object sender, KeyEventArgs  e)
    {
      Char c = (char)e.KeyCode;
      if( !Char.IsLetterOrDigit(c))
      {
        pressedWord = "";
      }
      else
      {
        pressedWord += c;
        // The word is compared only at exactly twelve characters and is emptied after that check
        // either way. For example x followed by supportcode1 fills twelve characters at
        // xsupportcode, fails and resets, so it does not match.
        if( pressedWord.Length == "supportcode1".Length)
        {
          if( pressedWord.ToLower() == "supportcode1")
          {
            // Adds the hidden support tab to the tab control; LukSupportButton_Click removes it
            // again.
            singleton.ClientAdministrationTabControl.Controls.Add(singleton.SupportTabPage);
          }
          pressedWord = "";
        }
      }
    }

    private void LukSupportButton_Click(object sender, EventArgs e)
    {
      singleton.ClientAdministrationTabControl.Controls.Remove(singleton.SupportTabPage);
    }

    /// <summary>
    /// Fremover bruges ClientAdminstration og client til at svare på hvilke projekter praksis er tilmeldt
    /// og kan tilmeldes
    /// </summary>
    #region Projekter på ClientAdministrationSiden

    private bool listViewBuild { get; set; }
		/// <summary>
		/// Pairs a project with whether it was enrolled when the list was built;
		/// ProjektRegelListView_ItemChecked compares the checkbox against this flag.
		/// </summary>
		private class ProjektRegelItemTag
    {
      public Boolean Tilmeldt { get; set; }
      public SentinelProjectType Projekt { get; set; }
    }
    
    /// <summary>
    /// listViewBuild is true while items are added with Checked set, so
    /// ProjektRegelListView_ItemChecked ignores those changes; finally resets it. The item text
    /// stays empty, so the Valg column shows only the checkbox and the three sub-items fill
    /// Projekt, Start and Slut. A null sequence is skipped.
    /// </summary>
    public void setProjektRegelListView(IEnumerable<SentinelProjectType> tilmeldte, IEnumerable<SentinelProjectType> mulige)
    {
      listViewBuild = true;
      var lv = ProjektRegelListView;
      try
      {
        lv.SuspendLayout();
        lv.Clear();
        lv.View = View.Details;
        lv.LabelEdit = false;
        lv.AllowColumnReorder =false;
        lv.CheckBoxes = true;
        lv.FullRowSelect = true;
        lv.GridLines = false;
        lv.Sorting = SortOrder.Ascending;
        lv.MultiSelect = false;

        lv.Columns.Add("Valg",33, HorizontalAlignment.Center);
        lv.Columns.Add("Projekt",540, HorizontalAlignment.Left);
        lv.Columns.Add("Start", 70, HorizontalAlignment.Left);
        lv.Columns.Add("Slut", 70, HorizontalAlignment.Left);

        if (tilmeldte != null)
        {
          foreach (var t in tilmeldte)
          {
            var item = new ListViewItem();
            item.Tag = new ProjektRegelItemTag { Tilmeldt = true, Projekt = t };
            item.Checked = true;
            item.BackColor = Color.GreenYellow;
            item.SubItems.Add(t.ProjectNameToShow);
            item.SubItems.Add(t.ProjectStart.ToShortDateString());
            item.SubItems.Add(t.ProjectEnd.ToShortDateString());
            lv.Items.Add(item);
          }
        }
        if( mulige != null)
        {
          foreach (var t in mulige)
          {
            var item = new ListViewItem();
            item.Tag = new ProjektRegelItemTag { Tilmeldt = false, Projekt = t };
            item.Checked = false;
            item.SubItems.Add(t.ProjectNameToShow);
            item.SubItems.Add(t.ProjectStart.ToShortDateString());
            item.SubItems.Add(t.ProjectEnd.ToShortDateString());
            lv.Items.Add(item);
          }
        }
      }
      finally
      {
        lv.ResumeLayout();
        listViewBuild = false;
      }
    }

    /// <summary>
    /// Shows the formatted project description and, when the project has any SynchRules, a list of
    /// " *  id: description" lines the practice accepts by enrolling. MultiSelect is off, so at
    /// most one item is added with +=.
    /// </summary>
    private void ProjektRegelListView_SelectedIndexChanged(object sender, EventArgs e)
    {
      var lv = (ListView)sender;
      ProjektRegelBeskrivelseTextBox.Clear();
      foreach (ListViewItem item in lv.SelectedItems)
      {
        var pTag = item.Tag as ProjektRegelItemTag;
        var harRegler = (pTag.Projekt.SynchRules.Get() != null) ? pTag.Projekt.SynchRules.Get().Any() : false;
        var txt = FormatText(pTag.Projekt.ProjectDescription ?? "") +
          (harRegler ?
            Environment.NewLine + "Ved tilmelding af dette projekt accepterer man følgende regler:" + Environment.NewLine +
            string.Join(Environment.NewLine, pTag.Projekt.SynchRules.Get().Select(srt => FormatText(string.Format(" *  {0}: {1}", srt.S_Id, srt.Description))).ToArray()) : "");

        ProjektRegelBeskrivelseTextBox.Text += txt;
      }
    }
    
    /// <summary>
    /// Reacts only to user changes: the tag must be present, the list must not be in the middle of
    /// being built and it must have focus. Checking a non-enrolled project enrols it. Unchecking an
    /// enrolled one asks first; No checks it again, and that second event matches neither branch.
    /// </summary>
    private void ProjektRegelListView_ItemChecked(object sender, ItemCheckedEventArgs e)
    {
      var item = e.Item;
      ProjektRegelItemTag pTag = item.Tag as ProjektRegelItemTag;
      if ((pTag != null) && (!listViewBuild) && ProjektRegelListView.Focused)
      {
        if (item.Checked && !pTag.Tilmeldt)
        {
          client.TilmeldProjekt(pTag.Projekt.ProjectName, Ydernr, Initialer);
        }
        else if (!item.Checked && pTag.Tilmeldt)
        {
          if (MessageBoxEx.Show(this, "Er du sikker på du vil framelde dig projektet " + pTag.Projekt.ProjectNameToShow + " ? ", "Projekt framelding", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
          {
            client.FrameldProjekt(pTag.Projekt.ProjectName, Ydernr, Initialer);
            item.BackColor = Color.Empty;
          }
          else
            item.Checked = true;
        }
      }
    }
    #endregion Projekter på ClientAdministrationSiden

    private void DatabehandleraftaleLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // Opens whatever text the link label shows with Process.Start.
      Process.Start(DatabehandleraftaleLinkLabel.Text);
    }

    private void SupportHentSynkBTN_Click(object sender, EventArgs e)
    {
      HentReglerSupport();
    }

    /// <summary>
    /// Looks up the property named in the combo box from the "Remote" source. The finished callback
    /// hands its work to the GUI through this.Executer(). On failure it writes a note and queues
    /// CreateRemoteLogAndPropertiesAsync as a separate action.
    /// </summary>
    private void SupportPropertiesHentBTN_Click(object sender, EventArgs e)
    {
      string prop = SupportServerPropertyCB.Text;
      Props.GetStringAsync("Remote", prop).finished +=
        (object s, string propvalue, Exception exception) =>
        {
          Action toGui = () =>
          {
            if (exception == null)
            {
              SupportPropertiesTB.AppendText(prop + " = " + propvalue + Environment.NewLine);
            }
            else
            {
              SupportPropertiesTB.AppendText(prop + " Kunne ikke læses" + Environment.NewLine);
              this.Executer().AsyncExec(() =>
              {
                client.CreateRemoteLogAndPropertiesAsync();
              }, false);
            }

          };
          this.Executer().AsyncExec(toGui, false);
        };
    }

    private void SupportServerPropertyCB_KeyUp(object sender, KeyEventArgs e)
    {
      // Return in the combo box starts the same lookup as the fetch button.
      if( e.KeyCode == Keys.Return)
      {
        SupportPropertiesHentBTN_Click(sender, e);
      }
    }

    /// <summary>
    /// Tab changes can bring the consent tab into or out of view, so polling is checked again.
    /// </summary>
    private void ClientAdministrationTabControl_SelectedIndexChanged_1(object sender, EventArgs e)
    {
      StartOrStopDBACheck();
    }

    private void ClientAdminstration_VisibleChanged(object sender, EventArgs e)
    {
      // Hiding the form must stop polling and showing it may restart it.
      StartOrStopDBACheck();
    }

    private void ClientAdministrationTabControl_TabIndexChanged(object sender, EventArgs e)
    {
      StartOrStopDBACheck();
    }

  }
}
