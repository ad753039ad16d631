using System;
using System.Drawing;
using System.Windows.Forms;
using dk.dalvilix.Forms.Components;

namespace Sentinel
{
	partial class ClientAdminstration
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.toppanel = new Panel();
			this.label3 = new Label();
			this.ydernummerlabel = new Label();
			this.label4 = new Label();
			this.initialerlabel = new Label();
			this.ClientAdministrationTabControl = new XTabControl();
			this.VentendeProjekterTabPage = new XTabPage();
			this.InfoVentendeRegistreringerSliderButton = new Button();
			this.InfoVentendeRegistreringerSliderPanel = new Panel();
			this.InfoVentendeRegistreringerSliderLabel = new Label();
			this.groupBox4 = new GroupBox();
			this.cbVisKunEgne_U = new CheckBox();
			this.cbVisForCpr_U = new CheckBox();
			this.textBoxCprNr_U = new TextBox();
			this.cbVisAfmeldte_U = new CheckBox();
			this.cbVisLukkede_U = new CheckBox();
			this.panel5 = new Panel();
			this.LukBtn = new Button();
			this.UdfyldButton = new Button();
			this.sidstOpdateringLabel = new Label();
			this.SidsteOpdateringLabel = new Label();
			this.VenteProjekterListView = new ListView();
			this.VisningOgAendringsTabPage = new XTabPage();
			this.InfoVisningOgAendringsSliderButton = new Button();
			this.InfoVisningOgAendringsSliderPanel = new Panel();
			this.InfoVisningOgAendringsSliderLabel = new Label();
			this.groupBoxFindPatient_R = new GroupBox();
			this.labelCprNr_R = new Label();
			this.textBoxCprNr_R = new TextBox();
			this.buttonCprNrSoeg_R = new Button();
			this.PreviewRegistreringerCheckBox = new CheckBox();
			this.cbVisKunEgne_R = new CheckBox();
			this.cbSlettet_R = new CheckBox();
			this.vis_Rediger_tabcontrol_R = new XTabControl();
			this.project_tabpage_R = new XTabPage();
			this.panelButtons_U = new Panel();
			this.buttonLuk_U = new Button();
			this.buttonAendring_U = new Button();
			this.buttonSletEllerGendan_U = new Button();
			this.buttonKodningsfejl_U = new Button();
			this.listViewUpdateProjects = new ListView();
			this.diagnose_tabpage_R = new XTabPage();
			this.panel14 = new Panel();
			this.buttonLuk_DR = new Button();
			this.SletDiagnoserBtn = new Button();
			this.GendanDiagnoserBtn = new Button();
			this.UpdateDiagnoserListView = new ListView();
			this.medicin_tabpage_R = new XTabPage();
			this.panel16 = new Panel();
			this.buttonLuk_MR = new Button();
			this.SletMedicinBtn = new Button();
			this.GendanMedicinBtn = new Button();
			this.UpdateMedicinListView = new ListView();
			this.laboratorievaerdi_tabpage_R = new XTabPage();
			this.panel15 = new Panel();
			this.buttonLuk_LR = new Button();
			this.SletLaboratorievaerdierBtn = new Button();
			this.GendanLaboratorieVaerdierBtn = new Button();
			this.UpdateLaboratorieVaerdierListView = new ListView();
			this.ydelses_tabpage_R = new XTabPage();
			this.panel17 = new Panel();
			this.buttonLuk_YR = new Button();
			this.SletYdelserBtn = new Button();
			this.GendanYdelserBtn = new Button();
			this.UpdateYdelserListView = new ListView();
			this.ProjektRegelTabPage = new XTabPage();
			this.InfoProjektRegelSliderButton = new Button();
			this.InfoProjektRegelSliderPanel = new Panel();
			this.InfoProjektRegelSliderLabel = new Label();
			this.ProjektBeskrivelsePanel = new Panel();
			this.label43 = new Label();
			this.ProjektRegelBeskrivelseTextBox = new TextBox();
			this.ProjektRegelListView = new ListView();
			this.PraksisSamtykkeTabPage = new XTabPage();
			this.label36 = new Label();
			this.DatabehandleraftaleLinkLabel = new LinkLabel();
			this.SamtykkeAgreedCheckBox = new CheckBox();
			this.SamtykkeGaelderLabel = new Label();
			this.HarUnderskrevetDBAPanel = new Panel();
			this.pictureBox1 = new PictureBox();
			this.label50 = new Label();
			this.SamtykkeGemBtn = new Button();
			this.SamtykkeLukBtn = new Button();
			this.SystemSetupTabPage = new XTabPage();
			this.label10 = new Label();
			this.LocalServerHostTextBox = new TextBox();
			this.label11 = new Label();
			this.LocalServerPortTextBox = new TextBox();
			this.label7 = new Label();
			this.ClientPortTextBox = new TextBox();
			this.cbUseSocket = new CheckBox();
			this.label15 = new Label();
			this.LocalServerNewSocketPortTextBox = new TextBox();
			this.label19 = new Label();
			this.MinIPTextBox = new TextBox();
			this.label17 = new Label();
			this.MaxIPtextBox = new TextBox();
			this.label18 = new Label();
			this.ClientIdentifierTextBox = new TextBox();
			this.label9 = new Label();
			this.PopupDelayTextBox = new TextBox();
			this.cbSupportCrossClientCons = new CheckBox();
			this.GemSysOplButton = new Button();
			this.StartSynkButton = new Button();
			this.SetupTabPage = new XTabPage();
			this.PraksisOpsaetningHeadLabel = new Label();
			this.HjaelpPraksisOpsaetning = new PictureBox();
			this.ClinicSetupIsAdministrator = new CheckBox();
			this.ReduceSentinelOptionsGroupbox = new GroupBox();
			this.ReducedInfoButton = new Button();
			this.ReducedInfoNotActiveLabel = new Label();
			this.ReducedInfoActivatedLabel = new Label();
			this.ReducedInfoLastActivatedLabel = new Label();
			this.FullInfoButton = new Button();
			this.FullInfoLabel = new Label();
			this.FullInfoActivatedLabel = new Label();
			this.FullInfoLastActivatedLabel = new Label();
			this.DeleteLocalDatabaseButton = new Button();
			this.DeleteLocalDatabaseLabel = new Label();
			this.DeleteLocalDatabaseActivatedLabel = new Label();
			this.DeleteLocalDatabaseLastActivatedLabel = new Label();
			this.ReduceSentinelOptionsFinished = new Button();
			this.EnableSentinelButton = new Button();
			this.DisableSentinelButton = new Button();
			this.RegelTilmeldingTabPage = new XTabPage();
			this.RegelTilmeldingInfoLabel = new Label();
			this.RegelDescriptionTextBox = new TextBox();
			this.panel22 = new Panel();
			this.TilmeldReglerButton = new Button();
			this.FrameldReglerButton = new Button();
			this.MuligeReglerPanel = new Panel();
			this.MuligeReglerListView = new ListView();
			this.TilmeldteReglerPanel = new Panel();
			this.TilmeldteReglerListView = new ListView();
			this.OverfoerselTabPage = new XTabPage();
			this.OverfoerselsHeadLabel = new Label();
			this.groupBox3 = new GroupBox();
			this.OverfoerselAltButton = new RadioButton();
			this.OverfoerselPrProjektButton = new RadioButton();
			this.OverfoerselIntetButton = new RadioButton();
			this.GemOverfoerselButton = new Button();
			this.ProjekttilmeldingTabPage = new XTabPage();
			this.ProjectDescriptionTextBox = new TextBox();
			this.panel7 = new Panel();
			this.TilmeldProjekterButton = new Button();
			this.FrameldProjekterButton = new Button();
			this.MuligeProjekterPanel = new Panel();
			this.MuligeProjecterListView = new ListView();
			this.TilmeldteProjekterPanel = new Panel();
			this.TilmeldteProjecterListView = new ListView();
			this.SupportTabPage = new XTabPage();
			this.LukSupportButton = new Button();
			this.SupportTabControl = new XTabControl();
			this.tabPage1 = new XTabPage();
			this.SupportControlPanel = new Panel();
			this.SupportHentSynkBTN = new Button();
			this.SupportSynkReglerListView = new ListView();
			this.SupportEgenskaberTabPage = new TabPage();
			this.panel28 = new Panel();
			this.label49 = new Label();
			this.SupportServerPropertyCB = new ComboBox();
			this.SupportPropertiesHentBTN = new Button();
			this.SupportPropertiesTB = new TextBox();
			this.columnHeaderProjektValg = new ColumnHeader();
			this.columnHeaderProjektNavn = new ColumnHeader();
			this.columnHeaderStartDate = new ColumnHeader();
			this.columnHeaderSlutDate = new ColumnHeader();
			this.SuspendLayout();

			this.toppanel.Controls.AddRange(new Control[] { this.initialerlabel, this.label4, this.ydernummerlabel, this.label3 });
			this.toppanel.Dock = DockStyle.Top;
			this.toppanel.Height = 24;

			this.label3.Location = new Point(8, 5);
			this.label3.Text = "Ydernummer:";

			this.ydernummerlabel.Location = new Point(90, 5);

			this.label4.Location = new Point(200, 5);
			this.label4.Text = "Initialer:";

			this.initialerlabel.Location = new Point(260, 5);

			this.ClientAdministrationTabControl.Controls.AddRange(new Control[] { this.VentendeProjekterTabPage, this.VisningOgAendringsTabPage, this.ProjektRegelTabPage, this.PraksisSamtykkeTabPage, this.SystemSetupTabPage, this.SetupTabPage, this.RegelTilmeldingTabPage, this.OverfoerselTabPage, this.ProjekttilmeldingTabPage, this.SupportTabPage });
			this.ClientAdministrationTabControl.Dock = DockStyle.Fill;
			// Not a tab stop: when ReShow removes the page holding the focus, Mono moves the focus to the next tab stop, and the tab control would read its stale selected page (ArgumentOutOfRangeException while painting).
			this.ClientAdministrationTabControl.TabStop = false;
			this.ClientAdministrationTabControl.SelectedIndexChanged += new EventHandler(this.ClientAdministrationTabControl_SelectedIndexChanged);
			this.ClientAdministrationTabControl.SelectedIndexChanged += new EventHandler(this.ClientAdministrationTabControl_SelectedIndexChanged_1);
			this.ClientAdministrationTabControl.TabIndexChanged += new EventHandler(this.ClientAdministrationTabControl_TabIndexChanged);

			this.VentendeProjekterTabPage.Controls.AddRange(new Control[] { this.VenteProjekterListView, this.panel5, this.groupBox4, this.InfoVentendeRegistreringerSliderPanel, this.InfoVentendeRegistreringerSliderButton });
			this.VentendeProjekterTabPage.Text = "Ventende registreringer";

			this.InfoVentendeRegistreringerSliderButton.Dock = DockStyle.Top;
			this.InfoVentendeRegistreringerSliderButton.Height = 24;
			this.InfoVentendeRegistreringerSliderButton.Click += new EventHandler(this.InfoVentendeRegistreringerSliderButton_Click);

			this.InfoVentendeRegistreringerSliderPanel.Controls.AddRange(new Control[] { this.InfoVentendeRegistreringerSliderLabel });
			this.InfoVentendeRegistreringerSliderPanel.Dock = DockStyle.Top;
			this.InfoVentendeRegistreringerSliderPanel.Height = 40;

			this.InfoVentendeRegistreringerSliderLabel.Dock = DockStyle.Fill;
			this.InfoVentendeRegistreringerSliderLabel.Text = "Registreringer der endnu ikke er udfyldt. Dobbeltklik eller tryk [Udfyld] for at udfylde den valgte.";

			this.groupBox4.Controls.AddRange(new Control[] { this.cbVisLukkede_U, this.cbVisAfmeldte_U, this.textBoxCprNr_U, this.cbVisForCpr_U, this.cbVisKunEgne_U });
			this.groupBox4.Dock = DockStyle.Top;
			this.groupBox4.Height = 70;
			this.groupBox4.Text = "Filter";

			this.cbVisKunEgne_U.AutoSize = true;
			this.cbVisKunEgne_U.Location = new Point(8, 18);
			this.cbVisKunEgne_U.Text = "Vis mine manglende registreringer";
			this.cbVisKunEgne_U.CheckedChanged += new EventHandler(this.cbVisKunEgne_U_CheckedChanged);

			this.cbVisForCpr_U.AutoSize = true;
			this.cbVisForCpr_U.Location = new Point(8, 42);
			this.cbVisForCpr_U.Text = "Vis for cpr.nr.:";
			this.cbVisForCpr_U.CheckedChanged += new EventHandler(this.cbVisForCpr_U_CheckedChanged);

			this.textBoxCprNr_U.Location = new Point(120, 40);
			this.textBoxCprNr_U.TextChanged += new EventHandler(this.textBoxCprNr_U_TextChanged);

			this.cbVisAfmeldte_U.AutoSize = true;
			this.cbVisAfmeldte_U.Location = new Point(380, 18);
			this.cbVisAfmeldte_U.Text = "Vis afmeldte projekter";
			this.cbVisAfmeldte_U.CheckedChanged += new EventHandler(this.cbVisAfmeldte_U_CheckedChanged);

			this.cbVisLukkede_U.AutoSize = true;
			this.cbVisLukkede_U.Location = new Point(380, 42);
			this.cbVisLukkede_U.Text = "Vis lukkede projekter";
			this.cbVisLukkede_U.CheckedChanged += new EventHandler(this.cbVisLukkede_U_CheckedChanged);

			this.panel5.Controls.AddRange(new Control[] { this.SidsteOpdateringLabel, this.sidstOpdateringLabel, this.UdfyldButton, this.LukBtn });
			this.panel5.Dock = DockStyle.Bottom;
			this.panel5.Height = 30;

			this.LukBtn.Dock = DockStyle.Right;
			this.LukBtn.Text = "&Luk";
			this.LukBtn.Click += new EventHandler(this.LukBtn_Click);

			this.UdfyldButton.Dock = DockStyle.Left;
			this.UdfyldButton.Text = "&Udfyld";
			this.UdfyldButton.Click += new EventHandler(this.UdfyldButton_Click);

			this.sidstOpdateringLabel.AutoSize = true;
			this.sidstOpdateringLabel.Dock = DockStyle.Left;
			this.sidstOpdateringLabel.Padding = new Padding(12, 8, 0, 0);
			this.sidstOpdateringLabel.Text = "Sidst opdateret:";

			this.SidsteOpdateringLabel.AutoSize = true;
			this.SidsteOpdateringLabel.Dock = DockStyle.Left;
			this.SidsteOpdateringLabel.Padding = new Padding(0, 8, 0, 0);

			this.VenteProjekterListView.Dock = DockStyle.Fill;
			this.VenteProjekterListView.DoubleClick += new EventHandler(this.VenteProjekterListView_DoubleClick);
			this.VenteProjekterListView.KeyUp += new KeyEventHandler(this.VenteProjekterListView_KeyUp);
			this.VenteProjekterListView.ColumnClick += new ColumnClickEventHandler(this.ListView_ColumnClick);

			this.VisningOgAendringsTabPage.Controls.AddRange(new Control[] { this.vis_Rediger_tabcontrol_R, this.groupBoxFindPatient_R, this.InfoVisningOgAendringsSliderPanel, this.InfoVisningOgAendringsSliderButton });
			this.VisningOgAendringsTabPage.Text = "Vis og ændre registreringer";

			this.InfoVisningOgAendringsSliderButton.Dock = DockStyle.Top;
			this.InfoVisningOgAendringsSliderButton.Height = 24;
			this.InfoVisningOgAendringsSliderButton.Click += new EventHandler(this.InfoVisningOgAendringsSliderButton_Click);

			this.InfoVisningOgAendringsSliderPanel.Controls.AddRange(new Control[] { this.InfoVisningOgAendringsSliderLabel });
			this.InfoVisningOgAendringsSliderPanel.Dock = DockStyle.Top;
			this.InfoVisningOgAendringsSliderPanel.Height = 40;

			this.InfoVisningOgAendringsSliderLabel.Dock = DockStyle.Fill;
			this.InfoVisningOgAendringsSliderLabel.Text = "Find udfyldte registreringer. De valgte kan vises, ændres, slettes eller gendannes.";

			this.groupBoxFindPatient_R.Controls.AddRange(new Control[] { this.cbSlettet_R, this.cbVisKunEgne_R, this.PreviewRegistreringerCheckBox, this.buttonCprNrSoeg_R, this.textBoxCprNr_R, this.labelCprNr_R });
			this.groupBoxFindPatient_R.Dock = DockStyle.Top;
			this.groupBoxFindPatient_R.Height = 70;
			this.groupBoxFindPatient_R.Text = "Find patient";

			this.labelCprNr_R.Location = new Point(8, 21);
			this.labelCprNr_R.Text = "Cpr.nr.:";

			this.textBoxCprNr_R.Location = new Point(60, 18);

			this.buttonCprNrSoeg_R.Location = new Point(190, 16);
			this.buttonCprNrSoeg_R.Text = "&Søg";
			this.buttonCprNrSoeg_R.Click += new EventHandler(this.buttonCprNrSoeg_U_Click);

			this.PreviewRegistreringerCheckBox.AutoSize = true;
			this.PreviewRegistreringerCheckBox.Location = new Point(8, 44);
			this.PreviewRegistreringerCheckBox.Text = "Vis indhold af valgte registreringer";
			this.PreviewRegistreringerCheckBox.CheckedChanged += new EventHandler(this.PreviewRegistreringCheckBox_CheckedChanged);

			this.cbVisKunEgne_R.AutoSize = true;
			this.cbVisKunEgne_R.Location = new Point(380, 20);
			this.cbVisKunEgne_R.Text = "Vis mine registreringer";

			this.cbSlettet_R.AutoSize = true;
			this.cbSlettet_R.Location = new Point(380, 44);
			this.cbSlettet_R.Text = "Vis slettede";
			this.cbSlettet_R.CheckedChanged += new EventHandler(this.cbSlettet_CheckedChanged);

			this.vis_Rediger_tabcontrol_R.Controls.AddRange(new Control[] { this.project_tabpage_R, this.diagnose_tabpage_R, this.medicin_tabpage_R, this.laboratorievaerdi_tabpage_R, this.ydelses_tabpage_R });
			this.vis_Rediger_tabcontrol_R.Dock = DockStyle.Fill;

			this.project_tabpage_R.Controls.AddRange(new Control[] { this.listViewUpdateProjects, this.panelButtons_U });
			this.project_tabpage_R.Text = "Projekter";

			this.panelButtons_U.Controls.AddRange(new Control[] { this.buttonKodningsfejl_U, this.buttonSletEllerGendan_U, this.buttonAendring_U, this.buttonLuk_U });
			this.panelButtons_U.Dock = DockStyle.Bottom;
			this.panelButtons_U.Height = 30;

			this.buttonLuk_U.Dock = DockStyle.Right;
			this.buttonLuk_U.Text = "&Luk";
			this.buttonLuk_U.Click += new EventHandler(this.buttonLuk_U_Click);

			this.buttonAendring_U.Dock = DockStyle.Left;
			this.buttonAendring_U.Text = "&Ændre";
			this.buttonAendring_U.Click += new EventHandler(this.buttonAendring_U_Click);

			this.buttonSletEllerGendan_U.Dock = DockStyle.Left;
			this.buttonSletEllerGendan_U.Text = "&Slet";
			this.buttonSletEllerGendan_U.Click += new EventHandler(this.buttonSletEllerGendan_U_Click);

			this.buttonKodningsfejl_U.Dock = DockStyle.Left;
			this.buttonKodningsfejl_U.Width = 90;
			this.buttonKodningsfejl_U.Text = "&Kodningsfejl";
			this.buttonKodningsfejl_U.Click += new EventHandler(this.buttonKodningsfejl_U_Click);
			this.buttonKodningsfejl_U.Click += new EventHandler(this.PopupKodningsfejl_Click);

			this.listViewUpdateProjects.Dock = DockStyle.Fill;
			this.listViewUpdateProjects.DoubleClick += new EventHandler(this.listViewUpdateProjects_DoubleClick);
			this.listViewUpdateProjects.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.listViewUpdateProjects_ItemSelectionChanged);
			this.listViewUpdateProjects.ColumnClick += new ColumnClickEventHandler(this.listViewUpdateProjects_ColumnClick);

			this.diagnose_tabpage_R.Controls.AddRange(new Control[] { this.UpdateDiagnoserListView, this.panel14 });
			this.diagnose_tabpage_R.Text = "Diagnoser";

			this.panel14.Controls.AddRange(new Control[] { this.GendanDiagnoserBtn, this.SletDiagnoserBtn, this.buttonLuk_DR });
			this.panel14.Dock = DockStyle.Bottom;
			this.panel14.Height = 30;

			this.buttonLuk_DR.Dock = DockStyle.Right;
			this.buttonLuk_DR.Text = "&Luk";
			this.buttonLuk_DR.Click += new EventHandler(this.LukBtn_Click);

			this.SletDiagnoserBtn.Dock = DockStyle.Left;
			this.SletDiagnoserBtn.Text = "&Slet";
			this.SletDiagnoserBtn.Click += new EventHandler(this.SletDiagnoserBtn_Click);

			this.GendanDiagnoserBtn.Dock = DockStyle.Left;
			this.GendanDiagnoserBtn.Text = "&Gendan";
			this.GendanDiagnoserBtn.Click += new EventHandler(this.GendanDiagnoserBtn_Click);

			this.UpdateDiagnoserListView.Dock = DockStyle.Fill;
			this.UpdateDiagnoserListView.SelectedIndexChanged += new EventHandler(this.UpdateDiagnoserListView_SelectedIndexChanged);

			this.medicin_tabpage_R.Controls.AddRange(new Control[] { this.UpdateMedicinListView, this.panel16 });
			this.medicin_tabpage_R.Text = "Medicin";

			this.panel16.Controls.AddRange(new Control[] { this.GendanMedicinBtn, this.SletMedicinBtn, this.buttonLuk_MR });
			this.panel16.Dock = DockStyle.Bottom;
			this.panel16.Height = 30;

			this.buttonLuk_MR.Dock = DockStyle.Right;
			this.buttonLuk_MR.Text = "&Luk";
			this.buttonLuk_MR.Click += new EventHandler(this.LukBtn_Click);

			this.SletMedicinBtn.Dock = DockStyle.Left;
			this.SletMedicinBtn.Text = "&Slet";
			this.SletMedicinBtn.Click += new EventHandler(this.SletMedicinBtn_Click);

			this.GendanMedicinBtn.Dock = DockStyle.Left;
			this.GendanMedicinBtn.Text = "&Gendan";
			this.GendanMedicinBtn.Click += new EventHandler(this.GendanMedicinBtn_Click);

			this.UpdateMedicinListView.Dock = DockStyle.Fill;
			this.UpdateMedicinListView.SelectedIndexChanged += new EventHandler(this.UpdateMedicinListView_SelectedIndexChanged);

			this.laboratorievaerdi_tabpage_R.Controls.AddRange(new Control[] { this.UpdateLaboratorieVaerdierListView, this.panel15 });
			this.laboratorievaerdi_tabpage_R.Text = "Laboratorieværdier";

			this.panel15.Controls.AddRange(new Control[] { this.GendanLaboratorieVaerdierBtn, this.SletLaboratorievaerdierBtn, this.buttonLuk_LR });
			this.panel15.Dock = DockStyle.Bottom;
			this.panel15.Height = 30;

			this.buttonLuk_LR.Dock = DockStyle.Right;
			this.buttonLuk_LR.Text = "&Luk";
			this.buttonLuk_LR.Click += new EventHandler(this.LukBtn_Click);

			this.SletLaboratorievaerdierBtn.Dock = DockStyle.Left;
			this.SletLaboratorievaerdierBtn.Text = "&Slet";
			this.SletLaboratorievaerdierBtn.Click += new EventHandler(this.SletLaboratorievaerdierBtn_Click);

			this.GendanLaboratorieVaerdierBtn.Dock = DockStyle.Left;
			this.GendanLaboratorieVaerdierBtn.Text = "&Gendan";
			this.GendanLaboratorieVaerdierBtn.Click += new EventHandler(this.GendanLaboratorieVaerdierBtn_Click);

			this.UpdateLaboratorieVaerdierListView.Dock = DockStyle.Fill;
			this.UpdateLaboratorieVaerdierListView.SelectedIndexChanged += new EventHandler(this.UpdateLaboratorieVaerdierListView_SelectedIndexChanged);

			this.ydelses_tabpage_R.Controls.AddRange(new Control[] { this.UpdateYdelserListView, this.panel17 });
			this.ydelses_tabpage_R.Text = "Ydelser";

			this.panel17.Controls.AddRange(new Control[] { this.GendanYdelserBtn, this.SletYdelserBtn, this.buttonLuk_YR });
			this.panel17.Dock = DockStyle.Bottom;
			this.panel17.Height = 30;

			this.buttonLuk_YR.Dock = DockStyle.Right;
			this.buttonLuk_YR.Text = "&Luk";
			this.buttonLuk_YR.Click += new EventHandler(this.LukBtn_Click);

			this.SletYdelserBtn.Dock = DockStyle.Left;
			this.SletYdelserBtn.Text = "&Slet";
			this.SletYdelserBtn.Click += new EventHandler(this.SletYdelserBtn_Click);

			this.GendanYdelserBtn.Dock = DockStyle.Left;
			this.GendanYdelserBtn.Text = "&Gendan";
			this.GendanYdelserBtn.Click += new EventHandler(this.GendanYdelserBtn_Click);

			this.UpdateYdelserListView.Dock = DockStyle.Fill;
			this.UpdateYdelserListView.SelectedIndexChanged += new EventHandler(this.UpdateYdelserListView_SelectedIndexChanged);

			this.ProjektRegelTabPage.Controls.AddRange(new Control[] { this.ProjektRegelListView, this.ProjektBeskrivelsePanel, this.InfoProjektRegelSliderPanel, this.InfoProjektRegelSliderButton });
			this.ProjektRegelTabPage.Text = "Projekter";

			this.InfoProjektRegelSliderButton.Dock = DockStyle.Top;
			this.InfoProjektRegelSliderButton.Height = 24;
			this.InfoProjektRegelSliderButton.Click += new EventHandler(this.InfoProjektRegelSliderButton_Click);

			this.InfoProjektRegelSliderPanel.Controls.AddRange(new Control[] { this.InfoProjektRegelSliderLabel });
			this.InfoProjektRegelSliderPanel.Dock = DockStyle.Top;
			this.InfoProjektRegelSliderPanel.Height = 40;

			this.InfoProjektRegelSliderLabel.Dock = DockStyle.Fill;
			this.InfoProjektRegelSliderLabel.Text = "Sæt flueben ved de projekter praksis vil deltage i. Fjernes fluebenet, frameldes praksis projektet.";

			this.ProjektBeskrivelsePanel.Controls.AddRange(new Control[] { this.ProjektRegelBeskrivelseTextBox, this.label43 });
			this.ProjektBeskrivelsePanel.Dock = DockStyle.Bottom;
			this.ProjektBeskrivelsePanel.Height = 140;

			this.label43.Dock = DockStyle.Top;
			this.label43.Height = 18;
			this.label43.Text = "Beskrivelse:";

			this.ProjektRegelBeskrivelseTextBox.Dock = DockStyle.Fill;
			this.ProjektRegelBeskrivelseTextBox.Multiline = true;
			this.ProjektRegelBeskrivelseTextBox.ReadOnly = true;
			this.ProjektRegelBeskrivelseTextBox.ScrollBars = ScrollBars.Vertical;

			this.ProjektRegelListView.Dock = DockStyle.Fill;
			this.ProjektRegelListView.CheckBoxes = true;
			this.ProjektRegelListView.Columns.AddRange(new ColumnHeader[] { this.columnHeaderProjektValg, this.columnHeaderProjektNavn, this.columnHeaderStartDate, this.columnHeaderSlutDate });
			this.ProjektRegelListView.MultiSelect = false;
			this.ProjektRegelListView.View = View.Details;
			this.ProjektRegelListView.SelectedIndexChanged += new EventHandler(this.ProjektRegelListView_SelectedIndexChanged);
			this.ProjektRegelListView.ItemChecked += new ItemCheckedEventHandler(this.ProjektRegelListView_ItemChecked);

			this.PraksisSamtykkeTabPage.Controls.AddRange(new Control[] { this.SamtykkeLukBtn, this.SamtykkeGemBtn, this.HarUnderskrevetDBAPanel, this.SamtykkeGaelderLabel, this.SamtykkeAgreedCheckBox, this.DatabehandleraftaleLinkLabel, this.label36 });
			this.PraksisSamtykkeTabPage.Text = "Praksissamtykke";

			this.label36.Location = new Point(8, 8);
			this.label36.Size = new Size(720, 32);
			this.label36.Text = "Før Sentinel kan benyttes, skal den dataansvarlige læge for ydernummeret give samtykke og underskrive databehandleraftalen. Aftalen findes her:";

			this.DatabehandleraftaleLinkLabel.AutoSize = true;
			this.DatabehandleraftaleLinkLabel.Location = new Point(8, 44);
			this.DatabehandleraftaleLinkLabel.Text = "https://portal.example/nemid_login/";
			this.DatabehandleraftaleLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.DatabehandleraftaleLinkLabel_LinkClicked);

			this.SamtykkeAgreedCheckBox.AutoSize = true;
			this.SamtykkeAgreedCheckBox.Location = new Point(8, 72);
			this.SamtykkeAgreedCheckBox.Text = "Jeg er dataansvarlig læge og giver samtykke til, at praksis benytter Sentinel";
			this.SamtykkeAgreedCheckBox.CheckedChanged += new EventHandler(this.SamtykkeAgreedCheckBox_CheckedChanged);

			this.SamtykkeGaelderLabel.AutoSize = true;
			this.SamtykkeGaelderLabel.Location = new Point(8, 98);
			this.SamtykkeGaelderLabel.Text = "Samtykket gælder for hele ydernummeret.";
			this.SamtykkeGaelderLabel.Click += new EventHandler(this.SamtykkeGaelderLabel_Click);

			this.HarUnderskrevetDBAPanel.Controls.AddRange(new Control[] { this.label50, this.pictureBox1 });
			this.HarUnderskrevetDBAPanel.Location = new Point(8, 120);
			this.HarUnderskrevetDBAPanel.Size = new Size(400, 40);

			this.pictureBox1.Image = global::Client.Properties.Resources.check32;
			this.pictureBox1.Location = new Point(4, 4);
			this.pictureBox1.Size = new Size(32, 32);

			this.label50.AutoSize = true;
			this.label50.Location = new Point(44, 13);
			this.label50.Text = "Databehandleraftalen er underskrevet.";

			this.SamtykkeGemBtn.Location = new Point(8, 170);
			this.SamtykkeGemBtn.Enabled = false;
			this.SamtykkeGemBtn.Text = "&Gem";
			this.SamtykkeGemBtn.Click += new EventHandler(this.SamtykkeGemBtn_Click);

			this.SamtykkeLukBtn.Location = new Point(90, 170);
			this.SamtykkeLukBtn.Text = "&Luk";
			this.SamtykkeLukBtn.Click += new EventHandler(this.LukBtn_Click);

			this.SystemSetupTabPage.Controls.AddRange(new Control[] { this.StartSynkButton, this.GemSysOplButton, this.cbSupportCrossClientCons, this.PopupDelayTextBox, this.label9, this.ClientIdentifierTextBox, this.label18, this.MaxIPtextBox, this.label17, this.MinIPTextBox, this.label19, this.LocalServerNewSocketPortTextBox, this.label15, this.cbUseSocket, this.ClientPortTextBox, this.label7, this.LocalServerPortTextBox, this.label11, this.LocalServerHostTextBox, this.label10 });
			this.SystemSetupTabPage.Text = "Systemopsætning";

			this.label10.AutoSize = true;
			this.label10.Location = new Point(8, 15);
			this.label10.Text = "Lokal server (host):";

			this.LocalServerHostTextBox.Location = new Point(200, 12);

			this.label11.AutoSize = true;
			this.label11.Location = new Point(8, 41);
			this.label11.Text = "Lokal server port:";

			this.LocalServerPortTextBox.Location = new Point(200, 38);

			this.label7.Location = new Point(8, 67);
			this.label7.Text = "Klient port:";

			this.ClientPortTextBox.Location = new Point(200, 64);

			this.cbUseSocket.AutoSize = true;
			this.cbUseSocket.Location = new Point(200, 90);
			this.cbUseSocket.Text = "Brug socket forbindelse";
			this.cbUseSocket.CheckedChanged += new EventHandler(this.cbUseSocket_CheckedChanged);

			this.label15.AutoSize = true;
			this.label15.Location = new Point(8, 119);
			this.label15.Text = "Lokal server socket port:";

			this.LocalServerNewSocketPortTextBox.Location = new Point(200, 116);

			this.label19.AutoSize = true;
			this.label19.Location = new Point(8, 145);
			this.label19.Text = "Min. IP adresse:";

			this.MinIPTextBox.Location = new Point(200, 142);

			this.label17.AutoSize = true;
			this.label17.Location = new Point(8, 171);
			this.label17.Text = "Max. IP adresse:";

			this.MaxIPtextBox.Location = new Point(200, 168);

			this.label18.AutoSize = true;
			this.label18.Location = new Point(8, 197);
			this.label18.Text = "Klient identifikation:";

			this.ClientIdentifierTextBox.Location = new Point(200, 194);

			this.label9.AutoSize = true;
			this.label9.Location = new Point(8, 223);
			this.label9.Text = "Popup forsinkelse (ms):";

			this.PopupDelayTextBox.Location = new Point(200, 220);

			this.cbSupportCrossClientCons.AutoSize = true;
			this.cbSupportCrossClientCons.Location = new Point(200, 246);
			this.cbSupportCrossClientCons.Text = "Understøt forbindelser på tværs af klienter";
			this.cbSupportCrossClientCons.CheckedChanged += new EventHandler(this.cbSupportCrossCons_CheckedChanged);

			this.GemSysOplButton.Location = new Point(200, 280);
			this.GemSysOplButton.Text = "&Gem";
			this.GemSysOplButton.Click += new EventHandler(this.GemSysOplButton_Click);

			this.StartSynkButton.Location = new Point(290, 280);
			this.StartSynkButton.Width = 140;
			this.StartSynkButton.Text = "Start synkronisering";
			this.StartSynkButton.Click += new EventHandler(this.StartSynkButton_Click);

			this.SetupTabPage.Controls.AddRange(new Control[] { this.DisableSentinelButton, this.EnableSentinelButton, this.ReduceSentinelOptionsFinished, this.ReduceSentinelOptionsGroupbox, this.ClinicSetupIsAdministrator, this.HjaelpPraksisOpsaetning, this.PraksisOpsaetningHeadLabel });
			this.SetupTabPage.Text = "Praksisopsætning";

			this.PraksisOpsaetningHeadLabel.AutoSize = true;
			this.PraksisOpsaetningHeadLabel.Location = new Point(8, 12);
			this.PraksisOpsaetningHeadLabel.Text = "Opsætning af Sentinel for ydernummeret";
			this.PraksisOpsaetningHeadLabel.Click += new EventHandler(this.PraksisOpsaetningHeadLabel_Click);

			this.HjaelpPraksisOpsaetning.Cursor = Cursors.Hand;
			this.HjaelpPraksisOpsaetning.Image = global::Client.Properties.Resources.help;
			this.HjaelpPraksisOpsaetning.Location = new Point(700, 8);
			this.HjaelpPraksisOpsaetning.Size = new Size(32, 32);
			this.HjaelpPraksisOpsaetning.Click += new EventHandler(this.HjaelpPraksisOpsaetning_Click);
			this.HjaelpPraksisOpsaetning.MouseEnter += new EventHandler(this.HjaelpPraksisOpsaetning_MouseEnter);
			this.HjaelpPraksisOpsaetning.MouseLeave += new EventHandler(this.HjaelpPraksisOpsaetning_MouseLeave);

			this.ClinicSetupIsAdministrator.AutoSize = true;
			this.ClinicSetupIsAdministrator.Location = new Point(8, 40);
			this.ClinicSetupIsAdministrator.Text = "Jeg er dataansvarlig læge for ydernummeret";
			this.ClinicSetupIsAdministrator.CheckedChanged += new EventHandler(this.ClinicSetupIsAdministrator_CheckedChanged);

			this.ReduceSentinelOptionsGroupbox.Controls.AddRange(new Control[] { this.DeleteLocalDatabaseLastActivatedLabel, this.DeleteLocalDatabaseActivatedLabel, this.DeleteLocalDatabaseLabel, this.DeleteLocalDatabaseButton, this.FullInfoLastActivatedLabel, this.FullInfoActivatedLabel, this.FullInfoLabel, this.FullInfoButton, this.ReducedInfoLastActivatedLabel, this.ReducedInfoActivatedLabel, this.ReducedInfoNotActiveLabel, this.ReducedInfoButton });
			this.ReduceSentinelOptionsGroupbox.Location = new Point(8, 68);
			this.ReduceSentinelOptionsGroupbox.Size = new Size(720, 116);
			this.ReduceSentinelOptionsGroupbox.Text = "Data i den lokale database";

			this.ReducedInfoButton.Location = new Point(8, 20);
			this.ReducedInfoButton.Width = 150;
			this.ReducedInfoButton.Text = "Reduceret information";
			this.ReducedInfoButton.Click += new EventHandler(this.StoreReducedInfoButton_Click);

			this.ReducedInfoNotActiveLabel.AutoSize = true;
			this.ReducedInfoNotActiveLabel.Location = new Point(170, 25);
			this.ReducedInfoNotActiveLabel.Text = "Gem kun data til tilmeldte popups";

			this.ReducedInfoActivatedLabel.Location = new Point(420, 25);
			this.ReducedInfoActivatedLabel.Text = "Aktiveret:";

			this.ReducedInfoLastActivatedLabel.AutoSize = true;
			this.ReducedInfoLastActivatedLabel.Location = new Point(500, 25);

			this.FullInfoButton.Location = new Point(8, 50);
			this.FullInfoButton.Width = 150;
			this.FullInfoButton.Text = "Fuld information";
			this.FullInfoButton.Click += new EventHandler(this.StoreAllButton_Click);

			this.FullInfoLabel.AutoSize = true;
			this.FullInfoLabel.Location = new Point(170, 55);
			this.FullInfoLabel.Text = "Gem alle data lokalt";

			this.FullInfoActivatedLabel.Location = new Point(420, 55);
			this.FullInfoActivatedLabel.Text = "Aktiveret:";

			this.FullInfoLastActivatedLabel.AutoSize = true;
			this.FullInfoLastActivatedLabel.Location = new Point(500, 55);

			this.DeleteLocalDatabaseButton.Location = new Point(8, 80);
			this.DeleteLocalDatabaseButton.Width = 150;
			this.DeleteLocalDatabaseButton.Text = "Slet lokal database";
			this.DeleteLocalDatabaseButton.Click += new EventHandler(this.DeleteLocalDatabaseButton_Click);

			this.DeleteLocalDatabaseLabel.AutoSize = true;
			this.DeleteLocalDatabaseLabel.Location = new Point(170, 85);
			this.DeleteLocalDatabaseLabel.Text = "Slet alle data i den lokale database";

			this.DeleteLocalDatabaseActivatedLabel.Location = new Point(420, 85);
			this.DeleteLocalDatabaseActivatedLabel.Text = "Sidst slettet:";

			this.DeleteLocalDatabaseLastActivatedLabel.AutoSize = true;
			this.DeleteLocalDatabaseLastActivatedLabel.Location = new Point(500, 85);

			this.ReduceSentinelOptionsFinished.Location = new Point(8, 194);
			this.ReduceSentinelOptionsFinished.Width = 150;
			this.ReduceSentinelOptionsFinished.Text = "Opsætning udført";
			this.ReduceSentinelOptionsFinished.Click += new EventHandler(this.ReduceSentinelOptionsFinished_Click);

			this.EnableSentinelButton.Location = new Point(8, 230);
			this.EnableSentinelButton.Width = 150;
			this.EnableSentinelButton.Text = "Slå Sentinel til";
			this.EnableSentinelButton.Click += new EventHandler(this.EnableSentinelButton_Click);
			this.EnableSentinelButton.MouseEnter += new EventHandler(this.EnableSentinelButton_MouseEnter);
			this.EnableSentinelButton.MouseLeave += new EventHandler(this.EnableSentinelButton_MouseLeave);

			this.DisableSentinelButton.Location = new Point(170, 230);
			this.DisableSentinelButton.Width = 150;
			this.DisableSentinelButton.Text = "Slå Sentinel fra";
			this.DisableSentinelButton.Click += new EventHandler(this.DisableSentinelButton_Click);
			this.DisableSentinelButton.MouseEnter += new EventHandler(this.DisableSentinelButton_MouseEnter);
			this.DisableSentinelButton.MouseLeave += new EventHandler(this.DisableSentinelButton_MouseLeave);

			this.RegelTilmeldingTabPage.Controls.AddRange(new Control[] { this.TilmeldteReglerPanel, this.MuligeReglerPanel, this.panel22, this.RegelDescriptionTextBox, this.RegelTilmeldingInfoLabel });
			this.RegelTilmeldingTabPage.Text = "Regel tilmelding";

			this.RegelTilmeldingInfoLabel.Dock = DockStyle.Top;
			this.RegelTilmeldingInfoLabel.Text = "Sentinel udveksler kun data efter de regler praksis aktivt har tilmeldt.";
			this.RegelTilmeldingInfoLabel.Click += new EventHandler(this.RegelTilmeldingInfoLabel_Click);

			this.RegelDescriptionTextBox.Dock = DockStyle.Bottom;
			this.RegelDescriptionTextBox.Multiline = true;
			this.RegelDescriptionTextBox.ReadOnly = true;
			this.RegelDescriptionTextBox.ScrollBars = ScrollBars.Vertical;
			this.RegelDescriptionTextBox.Height = 100;

			this.panel22.Controls.AddRange(new Control[] { this.FrameldReglerButton, this.TilmeldReglerButton });
			this.panel22.Dock = DockStyle.Bottom;
			this.panel22.Height = 30;

			this.TilmeldReglerButton.Dock = DockStyle.Left;
			this.TilmeldReglerButton.Width = 100;
			this.TilmeldReglerButton.Text = "&Tilmeld >>";
			this.TilmeldReglerButton.Click += new EventHandler(this.TilmeldReglerButton_Click);

			this.FrameldReglerButton.Dock = DockStyle.Left;
			this.FrameldReglerButton.Width = 100;
			this.FrameldReglerButton.Text = "<< &Frameld";
			this.FrameldReglerButton.Click += new EventHandler(this.FrameldReglerButton_Click);

			this.MuligeReglerPanel.Controls.AddRange(new Control[] { this.MuligeReglerListView });
			this.MuligeReglerPanel.Dock = DockStyle.Left;
			this.MuligeReglerPanel.Width = 376;

			this.MuligeReglerListView.Dock = DockStyle.Fill;
			this.MuligeReglerListView.SelectedIndexChanged += new EventHandler(this.MuligeReglerListView_SelectedIndexChanged);
			this.MuligeReglerListView.MouseEnter += new EventHandler(this.MuligeReglerListView_MouseEnter);

			this.TilmeldteReglerPanel.Controls.AddRange(new Control[] { this.TilmeldteReglerListView });
			this.TilmeldteReglerPanel.Dock = DockStyle.Fill;
			this.TilmeldteReglerPanel.Size = new Size(376, 200);

			this.TilmeldteReglerListView.Dock = DockStyle.Fill;
			this.TilmeldteReglerListView.SelectedIndexChanged += new EventHandler(this.TilmeldteReglerListView_SelectedIndexChanged);
			this.TilmeldteReglerListView.MouseEnter += new EventHandler(this.TilmeldteReglerListView_MouseEnter);

			this.OverfoerselTabPage.Controls.AddRange(new Control[] { this.GemOverfoerselButton, this.groupBox3, this.OverfoerselsHeadLabel });
			this.OverfoerselTabPage.Text = "Overførsel";

			this.OverfoerselsHeadLabel.AutoSize = true;
			this.OverfoerselsHeadLabel.Location = new Point(8, 12);
			this.OverfoerselsHeadLabel.Text = "Opsætning af overførsel";

			this.groupBox3.Controls.AddRange(new Control[] { this.OverfoerselIntetButton, this.OverfoerselPrProjektButton, this.OverfoerselAltButton });
			this.groupBox3.Location = new Point(8, 36);
			this.groupBox3.Size = new Size(400, 96);
			this.groupBox3.Text = "Overførsel af data";

			this.OverfoerselAltButton.AutoSize = true;
			this.OverfoerselAltButton.Location = new Point(12, 20);
			this.OverfoerselAltButton.Text = "Overfør alle data";

			this.OverfoerselPrProjektButton.AutoSize = true;
			this.OverfoerselPrProjektButton.Location = new Point(12, 44);
			this.OverfoerselPrProjektButton.Text = "Overfør data pr. projekt";

			this.OverfoerselIntetButton.AutoSize = true;
			this.OverfoerselIntetButton.Location = new Point(12, 68);
			this.OverfoerselIntetButton.Text = "Overfør ingen data";

			this.GemOverfoerselButton.Location = new Point(8, 142);
			this.GemOverfoerselButton.Text = "&Gem";
			this.GemOverfoerselButton.Click += new EventHandler(this.GemOverfoerselButton_Click);

			this.ProjekttilmeldingTabPage.Controls.AddRange(new Control[] { this.TilmeldteProjekterPanel, this.MuligeProjekterPanel, this.panel7, this.ProjectDescriptionTextBox });
			this.ProjekttilmeldingTabPage.Text = "Projekttilmelding";

			this.ProjectDescriptionTextBox.Dock = DockStyle.Bottom;
			this.ProjectDescriptionTextBox.Multiline = true;
			this.ProjectDescriptionTextBox.ReadOnly = true;
			this.ProjectDescriptionTextBox.ScrollBars = ScrollBars.Vertical;
			this.ProjectDescriptionTextBox.Height = 100;

			this.panel7.Controls.AddRange(new Control[] { this.FrameldProjekterButton, this.TilmeldProjekterButton });
			this.panel7.Dock = DockStyle.Bottom;
			this.panel7.Height = 30;

			this.TilmeldProjekterButton.Dock = DockStyle.Left;
			this.TilmeldProjekterButton.Width = 100;
			this.TilmeldProjekterButton.Text = "&Tilmeld >>";
			this.TilmeldProjekterButton.Click += new EventHandler(this.TilmeldProjekterButton_Click);

			this.FrameldProjekterButton.Dock = DockStyle.Left;
			this.FrameldProjekterButton.Width = 100;
			this.FrameldProjekterButton.Text = "<< &Frameld";
			this.FrameldProjekterButton.Click += new EventHandler(this.FrameldProjekterButton_Click);

			this.MuligeProjekterPanel.Controls.AddRange(new Control[] { this.MuligeProjecterListView });
			this.MuligeProjekterPanel.Dock = DockStyle.Left;
			this.MuligeProjekterPanel.Width = 376;

			this.MuligeProjecterListView.Dock = DockStyle.Fill;
			this.MuligeProjecterListView.SelectedIndexChanged += new EventHandler(this.ProjecterListView_SelectedIndexChanged);
			this.MuligeProjecterListView.ColumnClick += new ColumnClickEventHandler(this.ListView_ColumnClick);

			this.TilmeldteProjekterPanel.Controls.AddRange(new Control[] { this.TilmeldteProjecterListView });
			this.TilmeldteProjekterPanel.Dock = DockStyle.Fill;
			this.TilmeldteProjekterPanel.Size = new Size(376, 200);

			this.TilmeldteProjecterListView.Dock = DockStyle.Fill;
			this.TilmeldteProjecterListView.SelectedIndexChanged += new EventHandler(this.ProjecterListView_SelectedIndexChanged);
			this.TilmeldteProjecterListView.ColumnClick += new ColumnClickEventHandler(this.ListView_ColumnClick);

			this.SupportTabPage.Controls.AddRange(new Control[] { this.SupportTabControl, this.LukSupportButton });
			this.SupportTabPage.Text = "Support";

			this.LukSupportButton.Dock = DockStyle.Bottom;
			this.LukSupportButton.Text = "&Luk support";
			this.LukSupportButton.Click += new EventHandler(this.LukSupportButton_Click);

			this.SupportTabControl.Controls.AddRange(new Control[] { this.tabPage1, this.SupportEgenskaberTabPage });
			this.SupportTabControl.Dock = DockStyle.Fill;

			this.tabPage1.Controls.AddRange(new Control[] { this.SupportSynkReglerListView, this.SupportControlPanel });
			this.tabPage1.Text = "Synk regler";

			this.SupportControlPanel.Controls.AddRange(new Control[] { this.SupportHentSynkBTN });
			this.SupportControlPanel.Dock = DockStyle.Bottom;
			this.SupportControlPanel.Height = 30;

			this.SupportHentSynkBTN.Dock = DockStyle.Left;
			this.SupportHentSynkBTN.Text = "&Hent";
			this.SupportHentSynkBTN.Click += new EventHandler(this.SupportHentSynkBTN_Click);

			this.SupportSynkReglerListView.Dock = DockStyle.Fill;

			this.SupportEgenskaberTabPage.Controls.AddRange(new Control[] { this.SupportPropertiesTB, this.panel28 });
			this.SupportEgenskaberTabPage.Text = "Egenskaber";

			this.panel28.Controls.AddRange(new Control[] { this.SupportPropertiesHentBTN, this.SupportServerPropertyCB, this.label49 });
			this.panel28.Dock = DockStyle.Top;
			this.panel28.Height = 30;

			this.label49.AutoSize = true;
			this.label49.Dock = DockStyle.Left;
			this.label49.Padding = new Padding(0, 8, 6, 0);
			this.label49.Text = "Egenskab:";

			this.SupportServerPropertyCB.Dock = DockStyle.Left;
			this.SupportServerPropertyCB.Width = 250;
			this.SupportServerPropertyCB.KeyUp += new KeyEventHandler(this.SupportServerPropertyCB_KeyUp);

			this.SupportPropertiesHentBTN.Dock = DockStyle.Left;
			this.SupportPropertiesHentBTN.Text = "&Hent";
			this.SupportPropertiesHentBTN.Click += new EventHandler(this.SupportPropertiesHentBTN_Click);

			this.SupportPropertiesTB.Dock = DockStyle.Fill;
			this.SupportPropertiesTB.Multiline = true;
			this.SupportPropertiesTB.ReadOnly = true;
			this.SupportPropertiesTB.ScrollBars = ScrollBars.Both;

			this.columnHeaderProjektValg.Text = "Valg";
			this.columnHeaderProjektValg.TextAlign = HorizontalAlignment.Center;
			this.columnHeaderProjektValg.Width = 33;

			this.columnHeaderProjektNavn.Text = "Projekt";
			this.columnHeaderProjektNavn.Width = 540;

			this.columnHeaderStartDate.Text = "Start";
			this.columnHeaderStartDate.Width = 70;

			this.columnHeaderSlutDate.Text = "Slut";
			this.columnHeaderSlutDate.Width = 70;

			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(760, 540);
			this.Controls.AddRange(new Control[] { this.ClientAdministrationTabControl, this.toppanel });
			this.KeyPreview = true;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Sentinel administration";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ClientAdminstration_Closing);
			this.FormClosing += new FormClosingEventHandler(this.ClientAdminstration_FormClosing);
			this.Load += new EventHandler(this.ClientAdminstration_Load);
			this.KeyUp += new KeyEventHandler(this.SecretKey_Click);
			this.Resize += new EventHandler(this.ClientAdminstration_Resize);
			this.VisibleChanged += new EventHandler(this.ClientAdminstration_VisibleChanged);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
