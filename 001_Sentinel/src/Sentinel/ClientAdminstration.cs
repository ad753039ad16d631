/*
 * Backs one shared administration window: its designer controls, its status values and the static
 * methods that reach the single instance under a lock on synchRoot. Callers open it through show,
 * which creates the instance on first use, clears cached status when ydernr is null or differs
 * from the current one, stores the caller's client, initials, cpr and context, and then calls
 * ReShow. Each status property writes its backing field and then redraws its linked buttons and
 * labels. Each redraw reads all fields of its group, so assignments can come in any order and the
 * screen ends up showing their combined state.
 */
using dk.dalvilix.Forms.Components;
using System;
using System.Collections;
using System.ComponentModel;
using System.Security.Principal;
using System.Windows.Forms;

namespace Sentinel
{
    public partial class ClientAdminstration : Form
    {
        #region ### Fields, structs and constructors ###

        private const bool NEWADMIN = true;

        private const string VisKunEgneManglendeRegistreringerFormat = "Vis mine (@initialer's) manglende registreringer";
        private const string VisKunEgneRegistreringerFormat = "Vis mine (@initialer's) registreringer";
        private const string OpsaetningAfOverfoerselForYdernummerFormat = "Opsætning af overførsel for ydernummer (@ydernummer) (KUN FOR DATAANSVARLIG LÆGE)";
        private Panel panel2;
        private Label label2;
        private XTabControl ClientAdministrationTabControl;
        private XTabPage VentendeProjekterTabPage;
        private XTabPage ProjekttilmeldingTabPage;
        private XTabPage SystemSetupTabPage;
        private Panel panel1;
        private Panel panel3;
        private Panel panel4;
        private Label label3;
        private Label label4;
        private Panel toppanel;
        private Panel panel6;
        private GroupBox groupBox1;
        private Label label7;
        private GroupBox groupBox2;
        private Label label10;
        private Label label11;
        private Button UdfyldButton;
        private Button LukBtn;
        private System.ComponentModel.Container components;
        private Label label15;
        private Button GemSysOplButton;
        private TextBox LocalServerPortTextBox;
        private TextBox LocalServerHostTextBox;
        private TextBox ClientPortTextBox;
        private ListView VenteProjekterListView;
        private ListView MuligeProjecterListView;
        private Panel MuligeProjekterPanel;
        private Panel TilmeldteProjekterPanel;
        private ListView TilmeldteProjecterListView;
        private Panel panel7;
        private Button FrameldProjekterButton;
        private Button TilmeldProjekterButton;
        private Label label6;
        private TextBox ProjectDescriptionTextBox;
        private Label label1;
        private Label label5;
        private Label SidsteOpdateringLabel;
        private Panel panel5;
        private Label label16;
        private Label label12;
        private Label label13;
        private Label label14;
        private GroupBox groupBox3;
        private XTabPage OverfoerselTabPage;
        private RadioButton OverfoerselAltButton;
        private RadioButton OverfoerselPrProjektButton;
        private RadioButton OverfoerselIntetButton;
        private Button GemOverfoerselButton;
        private Label OverfoerselsHeadLabel;
        private Label sidstOpdateringLabel;
        private Hashtable SentinelProjectsUpdatable;
        private Hashtable SentinelProjectsWaiting;
        private XTabPage VisningOgAendringsTabPage;
        private Label labelHeader_U;
        private Panel panel9;
        private ListView listViewUpdateProjects;
        private GroupBox groupBoxFindPatient_R;
        private Button buttonCprNrSoeg_R;
        private Label labelCprNr_R;
        private TextBox textBoxCprNr_R;
        private CheckBox cbSlettet_R;
        private CheckBox cbVisKunEgne_U;
        private CheckBox cbVisKunEgne_R;
        private CheckBox cbUseSocket;
        private Panel panel8;
        private GroupBox groupBox4;
        private TextBox textBoxCprNr_U;
        private CheckBox cbVisForCpr_U;
        private CheckBox cbVisAfmeldte_U;
        private CheckBox cbVisLukkede_U;
        private GroupBox groupBox6;
        private Label label9;
        private TextBox PopupDelayTextBox;
        private GroupBox groupBox5;
        private CheckBox cbSupportCrossClientCons;
        private Label label8;
        private TextBox ClientIdentifierTextBox;
        private Label label18;
        private TextBox MaxIPtextBox;
        private Label label17;
        private TextBox MinIPTextBox;
        private Label label19;
        private ListView listView1;
        private Panel panel10;
        private GroupBox groupBox7;
        private CheckBox checkBox1;
        private CheckBox checkBox2;
        private Button button1;
        private Label label20;
        private TextBox textBox1;
        private Label label21;
        private Panel panel11;
        private Button button5;
        private Button button6;
        private Button button7;
        private Button button8;
        private ListView listView2;
        private Panel panel12;
        private GroupBox groupBox8;
        private CheckBox checkBox3;
        private CheckBox checkBox4;
        private Button button9;
        private Label label22;
        private TextBox textBox2;
        private Label label23;
        private Panel panel13;
        private Button button10;
        private Button button11;
        private Button button12;
        private Button button13;
        private CheckBox PreviewRegistreringerCheckBox;
        private Timer checkPreviewTimer;
        private TextBox LocalServerNewSocketPortTextBox;
        private XTabControl vis_Rediger_tabcontrol_R;
        private XTabPage project_tabpage_R;
        private Panel panelButtons_U;
        private Button buttonAendring_U;
        private Button buttonKodningsfejl_U;
        private Button buttonLuk_U;
        private Button buttonSletEllerGendan_U;
        private XTabPage diagnose_tabpage_R;
        private XTabPage laboratorievaerdi_tabpage_R;
        private XTabPage medicin_tabpage_R;
        private XTabPage ydelses_tabpage_R;
        private Panel panel14;
        private Button buttonLuk_DR;
        private Button SletDiagnoserBtn;
        private Panel panel15;
        private Button buttonLuk_LR;
        private Button SletLaboratorievaerdierBtn;
        private Panel panel16;
        private Button buttonLuk_MR;
        private Button SletMedicinBtn;
        private Panel panel17;
        private Button buttonLuk_YR;
        private Button SletYdelserBtn;
        private ListView UpdateDiagnoserListView;
        private ListView UpdateLaboratorieVaerdierListView;
        private ListView UpdateMedicinListView;
        private ListView UpdateYdelserListView;
        private Button GendanDiagnoserBtn;
        private Button GendanLaboratorieVaerdierBtn;
        private Button GendanMedicinBtn;
        private Button GendanYdelserBtn;
        private Label label24;
        private Label label25;
        private Label label26;
        private Label label27;
        private Button DisableSentinelButton;
        private Button EnableSentinelButton;
        private XTabPage RegelTilmeldingTabPage;

        private Panel panel20;
        private Panel TilmeldteReglerPanel;
        private ListView TilmeldteReglerListView;
        private Label label31;
        private Panel panel22;
        private Button FrameldReglerButton;
        private Button TilmeldReglerButton;
        private Panel MuligeReglerPanel;
        private ListView MuligeReglerListView;
        private Label label30;
        private Panel panel23;
        private Label RegelTilmeldingInfoLabel;
        private Label label29;
        private Panel panel18;
        private TextBox RegelDescriptionTextBox;
        private Label label28;
        private Label initialerlabel;
        private Label ydernummerlabel;

        /// <summary>
        /// Replaced by show on every call, whether or not ydernr changed.
        /// </summary>
        private Client client;
        /// <summary>
        /// Backing field for Ydernr; show compares incoming values against it to decide whether
        /// cached status must be cleared.
        /// </summary>
        private string ydernr;

        private XTabPage SetupTabPage;
        private Label PraksisOpsaetningHeadLabel;
        private CheckBox ClinicSetupIsAdministrator;
        private Label ReducedInfoNotActiveLabel;
        private Button ReducedInfoButton;
        private Label DeleteLocalDatabaseLabel;
        private Button DeleteLocalDatabaseButton;
        private Label DisableSentinelLabel;
        private Label label34;
        private Label label41;
        private GroupBox ReduceSentinelOptionsGroupbox;
        private Button ReduceSentinelOptionsFinished;
        private Panel panel24;
        private Label label42;
        private Timer checkShowPreviewTimer;



        private string initialer;
        private Label FullInfoLabel;
        private Button FullInfoButton;
        private PictureBox HjaelpPraksisOpsaetning;
        private Label label35;
        private Label FullInfoLastActivatedLabel;
        private Label FullInfoActivatedLabel;
        private Label ReducedInfoLastActivatedLabel;
        private Label ReducedInfoActivatedLabel;
        private Label DeleteLocalDatabaseLastActivatedLabel;
        private Label DeleteLocalDatabaseActivatedLabel;
        private XTabPage PraksisSamtykkeTabPage;
        private Button SamtykkeGemBtn;
        private Button SamtykkeLukBtn;
        private LinkLabel DatabehandleraftaleLinkLabel;
        private Label SamtykkeGaelderLabel;
        private CheckBox SamtykkeAgreedCheckBox;
        private Label label38;
        private Label label36;
        /// <summary>
        /// Set by show on every call; unlike ydernr and initialer, no label mirrors it.
        /// </summary>
        private string cpr;
        private XTabPage ProjektRegelTabPage;
        private TextBox ProjektRegelBeskrivelseTextBox;
        private Label label43;
        private ListView ProjektRegelListView;
        private ColumnHeader columnHeaderProjektValg;
        private ColumnHeader columnHeaderProjektNavn;
        private Panel InfoProjektRegelSliderPanel;
        private Button InfoProjektRegelSliderButton;
        private Label InfoProjektRegelSliderLabel;
        private Label label40;
        private Panel panel19;
        private Panel panel21;
        private Panel ProjektBeskrivelsePanel;
        private Panel panel25;
        private Panel InfoVentendeRegistreringerSliderPanel;
        private Label InfoVentendeRegistreringerSliderLabel;
        private Panel panel27;
        private Button InfoVentendeRegistreringerSliderButton;
        private Panel InfoVisningOgAendringsSliderPanel;
        private Label InfoVisningOgAendringsSliderLabel;
        private Panel panel26;
        private Button InfoVisningOgAendringsSliderButton;
        private Button StartSynkButton;
        private XTabPage SupportTabPage;
        private Button LukSupportButton;
        private GroupBox groupBox9;
        private Label label46;
        private ColumnHeader columnHeaderStartDate;
        private ColumnHeader columnHeaderSlutDate;
        private XTabControl SupportTabControl;
        private XTabPage tabPage1;
        private ListView SupportSynkReglerListView;
        private Label label47;
        private Panel SupportControlPanel;
        private Button SupportHentSynkBTN;
        private Label label48;
        private TabPage SupportEgenskaberTabPage;
        private Panel panel28;
        private TextBox SupportPropertiesTB;
        private ComboBox SupportServerPropertyCB;
        private Button SupportPropertiesHentBTN;
        private Label label49;
        private Panel HarUnderskrevetDBAPanel;
        private PictureBox pictureBox1;
        private Label label50;
        private int previewId;
        private Timer checkDBATimer;

        /// <summary>
        /// Keeps ydernummerlabel in step with the stored value, so anything that assigns this
        /// property also updates the screen.
        /// </summary>
        public string Ydernr
        {
            get { return ydernr; }
            set
            {
                ydernr = value;
                // A null ydernr shows as an empty label rather than leaving the previous text in
                // place.
                ydernummerlabel.Text = ydernr == null ? "" : ydernr;
            }
        }
        public string Initialer
        {
            get { return initialer; }
            set
            {
                initialer = value;
                // Same null handling as Ydernr: a null initialer clears initialerlabel.
                initialerlabel.Text = initialer == null ? "" : initialer;
            }
        }
        /// <summary>
        /// Tri-state: null until assigned. show writes this field directly when ydernr changes, so
        /// the reset does not fire ReShow partway through; ReShow then runs once at the end of
        /// show.
        /// </summary>
        bool? benytterSentinel = null;
        protected bool? BenytterSentinel
        {
            get { return benytterSentinel; }
            set
            {
                // ReShow runs only on a real change. Assigning true twice redraws once, and going
                // from null to false counts as a change.
                if (benytterSentinel != value) { benytterSentinel = value; ReShow(); }
            }
        }
        /// <summary>
        /// The reduced-information group: whether it is active, when it was last changed and by
        /// whom. The timestamp and author are cleared by show when ydernr changes.
        /// </summary>
        bool? reduceretinfo = null;
        DateTime? reduceretinfosidstaendret = null;
        string reduceretinfosidstaendretaf = null;
        /// <summary>
        /// Cleared to null by show whenever ydernr is null or differs from the current one.
        /// </summary>
        bool? praksissamtykke = null;

        /// <summary>
        /// Each of the three reduced-info setters redraws the whole group through
        /// ReduceretInfoChanged. Setting all three in a row therefore redraws three times, and only
        /// the last pass matters.
        /// </summary>
        protected bool? ReduceretInfo
        {
            get { return reduceretinfo; }
            set
            {
                reduceretinfo = value;
                ReduceretInfoChanged();
            }
        }
        protected DateTime? ReduceretInfoSidstAendret
        {
            get { return reduceretinfosidstaendret; }
            set
            {
                reduceretinfosidstaendret = value;
                ReduceretInfoChanged();
            }
        }
        protected string ReduceretInfoSidstAendretAf
        {
            get { return reduceretinfosidstaendretaf; }
            set
            {
                reduceretinfosidstaendretaf = value;
                ReduceretInfoChanged();
            }
        }

        /// <summary>
        /// Draws the reduced-info controls in one of three states. Null hides both buttons and all
        /// activation labels. True shows both buttons with the reduced one disabled, and puts the
        /// change stamp under the reduced side. False enables the reduced button and puts the stamp
        /// under the full side.
        /// </summary>
        private void ReduceretInfoChanged()
        {
            // Builds the stamp text from timestamp and author, each optional. With both present it
            // reads as the formatted time followed by " af " and the author. With only the author
            // it starts with " af ", and with neither it is empty. Quoting the colons in the
            // format string forces literal ':' instead of the culture's time separator.
            string at = (reduceretinfosidstaendret.HasValue ? reduceretinfosidstaendret.Value.ToString("yyyy-MM-dd HH':'mm':'ss") : "") + "" + (reduceretinfosidstaendretaf == null ? "" : " af " + reduceretinfosidstaendretaf);
            // In the null state ReducedInfoNotActiveLabel is left as it was, since only buttons
            // and activation labels are touched.
            if (reduceretinfo == null)
            {
                ReducedInfoButton.Visible = false;
                FullInfoButton.Visible = false;
                FullInfoLabel.Visible = false;

                ReducedInfoActivatedLabel.Visible = false;
                ReducedInfoLastActivatedLabel.Visible = false;
                ReducedInfoLastActivatedLabel.Text = "";
                FullInfoActivatedLabel.Visible = false;
                FullInfoLastActivatedLabel.Visible = false;
                FullInfoLastActivatedLabel.Text = "";
            }
            else if (reduceretinfo.Value)
            {
                ReducedInfoButton.Visible = true;
                // The reduced button is disabled while reduced mode is active, so it cannot be
                // selected again; FullInfoButton stays usable to switch back.
                ReducedInfoButton.Enabled = false;
                ReducedInfoNotActiveLabel.Enabled = false;

                FullInfoButton.Visible = true;
                FullInfoLabel.Visible = true;

                // The "activated" labels appear only when a timestamp exists. An author without a
                // time is therefore never shown, even though the text is built.
                ReducedInfoActivatedLabel.Visible = reduceretinfosidstaendret != null;
                ReducedInfoLastActivatedLabel.Visible = reduceretinfosidstaendret != null;
                ReducedInfoLastActivatedLabel.Text = at;
                FullInfoActivatedLabel.Visible = false;
                FullInfoLastActivatedLabel.Visible = false;
                FullInfoLastActivatedLabel.Text = "";
            }
            else
            {
                ReducedInfoButton.Visible = true;
                ReducedInfoButton.Enabled = true;
                ReducedInfoNotActiveLabel.Enabled = true;

                FullInfoButton.Visible = true;
                FullInfoLabel.Visible = true;

                ReducedInfoActivatedLabel.Visible = false;
                ReducedInfoLastActivatedLabel.Visible = false;
                ReducedInfoLastActivatedLabel.Text = "";

                FullInfoActivatedLabel.Visible = reduceretinfosidstaendret != null;
                FullInfoLastActivatedLabel.Visible = reduceretinfosidstaendret != null;
                FullInfoLastActivatedLabel.Text = at;
            }
        }

        /// <summary>
        /// Each of the six deletion-status setters stores its value and then rebuilds the deletion
        /// label from all six fields through LokalDatabaseSidstSlettetChanged.
        /// </summary>
        protected DateTime? LokalDatabaseSidstSlettet
        {
            get { return lokaldatabasesidstslettet; }
            set
            {
                lokaldatabasesidstslettet = value;
                LokalDatabaseSidstSlettetChanged();
            }
        }
        protected string LokalDatabaseSidstSlettetAf
        {
            get { return lokaldatabasesidstslettetaf; }
            set
            {
                lokaldatabasesidstslettetaf = value;
                LokalDatabaseSidstSlettetChanged();
            }
        }
        protected bool? LokalDatabaseSidstSlettetUdfoert
        {
            get { return lokaldatabasesidstslettetudfoert; }
            set
            {
                lokaldatabasesidstslettetudfoert = value;
                LokalDatabaseSidstSlettetChanged();
            }
        }
        protected bool? LokalDatabaseSidstSlettetIgang
        {
            get { return lokaldatabasesidstslettetigang; }
            set
            {
                lokaldatabasesidstslettetigang = value;
                LokalDatabaseSidstSlettetChanged();
            }
        }
        protected bool? LokalDatabaseSidstSlettetFejl
        {
            get { return lokaldatabasesidstslettetfejl; }
            set
            {
                lokaldatabasesidstslettetfejl = value;
                LokalDatabaseSidstSlettetChanged();
            }
        }
        protected double? LokalDatabaseSidstSlettetProgress
        {
            get { return lokaldatabasesidstslettetprogress; }
            set
            {
                lokaldatabasesidstslettetprogress = value;
                LokalDatabaseSidstSlettetChanged();
            }
        }

        /// <summary>
        /// All deletion-status fields start null, which the redraw renders as a hidden "activated"
        /// label and empty text. show clears only the timestamp and author when ydernr changes.
        /// </summary>
        DateTime? lokaldatabasesidstslettet = null;
        string lokaldatabasesidstslettetaf = null;
        bool? lokaldatabasesidstslettetudfoert = null;
        bool? lokaldatabasesidstslettetigang = null;
        bool? lokaldatabasesidstslettetfejl = null;
        double? lokaldatabasesidstslettetprogress = null;
        /// <summary>
        /// Chooses the deletion label text by first match. A null timestamp gives empty text, then
        /// in-progress, then error, then done, and otherwise "???". So an in-progress flag wins
        /// over a stale error or done flag as long as a timestamp is set.
        /// </summary>
        private void LokalDatabaseSidstSlettetChanged()
        {

            // Visibility depends only on the timestamp being set. The status text below can still
            // be "Igang", "Fejl" or "???" while the label is visible.
            DeleteLocalDatabaseActivatedLabel.Visible = LokalDatabaseSidstSlettet != null;
            // Progress is read as a fraction. For example, 0.456 becomes (int)(45.6) = 45 and
            // shows "Igang 45%", and a null progress while in progress shows "Igang 0%". The done
            // text reuses the literal-colon time format and appends " af " and the author when one
            // is known.
            DeleteLocalDatabaseLastActivatedLabel.Text =
                LokalDatabaseSidstSlettet == null ? "" :
                (LokalDatabaseSidstSlettetIgang ?? false) ? "Igang " + ((int)(100d * (LokalDatabaseSidstSlettetProgress ?? 0))) + "%" :
                (LokalDatabaseSidstSlettetFejl ?? false) ? "Fejl" :
                (LokalDatabaseSidstSlettetUdfoert ?? false) ? LokalDatabaseSidstSlettet.Value.ToString("yyyy-MM-dd HH':'mm':'ss") + (LokalDatabaseSidstSlettetAf == null ? "" : " af " + LokalDatabaseSidstSlettetAf) :
                "???";
        }

        #endregion
        #region ### Visibility Static methods ###

        /// <summary>
        /// Reports whether the shared instance exists and is currently shown. Locking synchRoot
        /// makes the null check and the Visible read happen together with respect to show, which
        /// creates the instance under the same lock.
        /// </summary>
        public static bool IsVisible()
        {
            lock (synchRoot)
            {
                return singleton != null && singleton.Visible;
            }
        }

        /// <summary>
        /// Returns the shared instance only while it is visible, and null if it was never created
        /// or is hidden. Calling IsVisible while already holding synchRoot is allowed because C#
        /// lock is reentrant on the same thread.
        /// </summary>
        public static ClientAdminstration GetAdminForm()
        {
            lock (synchRoot)
            {
                if (IsVisible()) return singleton;
                else return null;
            }
        }

        /// <summary>
        /// Opens or refreshes the one administration window; every caller shares the same instance.
        /// The whole sequence runs under synchRoot so that concurrent calls cannot interleave a
        /// reset with another caller's assignments.
        /// </summary>
        public static void show(string ydernr, string initialer, string cpr, AdminContext adminContext, Client client)
        {
            lock (synchRoot)
            {
                // Lazy creation: the first call builds the form, and later calls reuse it with all
                // of its control state.
                if (singleton == null) singleton = new ClientAdminstration();
                // Cached status is cleared whenever ydernr is null or differs from the current
                // one. For example, show("A") followed by show("A") keeps the cache, show("B")
                // clears it, and two calls with null both clear it, because null never counts as
                // the same ydernr.
                if (ydernr == null || ydernr != singleton.Ydernr)
                {
                    // This writes the field rather than the property, skipping the change check
                    // and ReShow. The remaining resets go through their properties, so the
                    // deletion and reduced-info labels are redrawn empty right away.
                    singleton.benytterSentinel = null;
                    singleton.LokalDatabaseSidstSlettet = null;
                    singleton.LokalDatabaseSidstSlettetAf = null;
                    singleton.ReduceretInfoSidstAendret = null;
                    singleton.ReduceretInfoSidstAendretAf = null;
                    singleton.praksissamtykke = null;
                }
                singleton.client = client;
                // Assigned after the comparison above, so the check sees the previous value. Going
                // through the property also updates ydernummerlabel.
                singleton.Ydernr = ydernr;
                singleton.Initialer = initialer;
                singleton.cpr = cpr;
                singleton.adminContext = adminContext;
                // Runs last, after client, ydernr, initialer, cpr and adminContext are all set,
                // and still inside the lock, so it works with the complete new state.
                ClientAdminstration.ReShow();
            }
        }

        #endregion
        /// <summary>
        /// Replaced on every show call; no reset logic depends on it.
        /// </summary>
        private AdminContext adminContext;
    }
}
