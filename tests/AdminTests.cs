using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace Sentinel.Tests
{
    /// <summary>
    /// The local server stand-in and Client.exe as processes, started once.
    /// </summary>
    public class AdminFixture : Programs
    {
        public AdminFixture() : base(9671, 9670) { WaitFor(() => Count("<KeepAlive>") >= 1, 40); }

        /// <summary>True once the stand-in's table has a row containing all the texts ("rows" typed on its input).</summary>
        public bool Row(string table, params string[] texts)
        {
            Push("rows " + table);
            Thread.Sleep(300);
            lock (Server.Lines) return Server.Lines.Any(l => l.StartsWith("row " + table + ":") && texts.All(l.Contains));
        }

        /// <summary>Opens the administration window as the journal does and waits for the command it sends (or the window named so).</summary>
        public void Admin(string ydernr, string cpr, string kontekst, string sent)
        {
            int before = Count(sent);
            Journal.administrer5("", ydernr, "AB", cpr, kontekst);
            WaitFor(() => Count(sent) > before || Visible(sent), 20);
            Thread.Sleep(1500);
        }

        /// <summary>Clicks at x, y inside the newest visible window whose name starts with name (none if it closed meanwhile).</summary>
        public static new void Click(string name, int x = 10, int y = 10)
        {
            WaitFor(() => Visible(name), 10);
            string id = Run("xdotool", "search --onlyvisible --name \"^" + name + "\"").Split('\n').LastOrDefault(l => l.Length > 0);
            if (id != null) Run("xdotool", "mousemove --window " + id + " " + x + " " + y + " click 1");
            Thread.Sleep(500);
        }

        public static bool Visible(string name) { return Run("xdotool", "search --onlyvisible --name \"^" + name + "\"").Length > 0; }
    }

    /// <summary>
    /// The administration window's screens (ClientAdminstration) on the stand-in's data, opened as the journal opens them.
    /// </summary>
    [Collection("Client.exe")]
    public class AdminTests : IClassFixture<AdminFixture>
    {
        readonly AdminFixture run;

        public AdminTests(AdminFixture fixture) { run = fixture; }

        [Fact]
        public void VentendeFillsInTheSelectedRegistrationFromTheServer()
        {
            run.Journal.indsaetDiagnose("", "V1", "12345", "AB", "0101014001", "R95", "KOL");
            PushFixture.WaitFor(() => run.Row("Registrering", "Cpr=0101014001", "Besvaret=0"), 10);
            run.Admin("12345", "0101014001", "ventende", "<cpr>0101014001</cpr><inklikketilmeldte>");
            Programs.Until(() =>
            {
                AdminFixture.Click("Filter", 60, 108);
                AdminFixture.Click("&Udfyld");
            }, () => run.Count("<edittriggedproject><projektnavn>KOL</projektnavn>") >= 1, 10);
        }

        [Fact]
        public void UdfyldtePreviewsAndDeletesTheAnsweredRegistration()
        {
            run.Journal.indsaetDiagnose("", "U1", "12345", "AB", "0101014002", "R95", "KOL");
            PushFixture.WaitFor(() => PushFixture.Window("KOL-kvalitet"), 20);
            // Sends every open questionnaire, the newest first.
            while (AdminFixture.Visible("KOL-kvalitet"))
                AdminFixture.Click("KOL-kvalitet", 200, 238);
            PushFixture.WaitFor(() => run.Row("Registrering", "Cpr=0101014002", "Besvaret=1"), 10);

            run.Admin("12345", "0101014002", "udfyldte", "<cprnr>0101014002</cprnr>");
            Programs.Until(() => AdminFixture.Click("Find patient", 60, 124),
                () => run.Count("<previewtriggedproject>") >= 1 && AdminFixture.Visible("Inhold af valgte registreringer"));
            Programs.Until(() => AdminFixture.Click("&Slet"), () => run.Row("Registrering", "Cpr=0101014002", "Besvaret=-2"));
        }

        [Fact]
        public void EditeringDeletesTheSelectedDiagnosisAndService()
        {
            run.Journal.indsaetDiagnose("", "E1", "12345", "AB", "0101014003", "T90", "Sukkersyge");
            run.Journal.indsaetYdelse("", "E2", "12345", "AB", "0101014003", "0101", "Konsultation");
            run.Admin("12345", "0101014003", "editering", "<tablename>Ydelse</tablename>");
            // Selects the sub-tab whose header is at x, its first row, and deletes it.
            void DeleteFirstRow(int x, string table, string lokalId) => Programs.Until(() =>
            {
                AdminFixture.Click("Find patient", x, 86);
                AdminFixture.Click("Find patient", 60, 125);
                AdminFixture.Click("&Slet");
            }, () => run.Row(table, "LokalId=" + lokalId, "Slettet=1"));
            DeleteFirstRow(99, "Diagnose", "E1");
            DeleteFirstRow(341, "Ydelse", "E2");
        }

        [Fact]
        public void TilmeldingEnrolsTheCheckedProject()
        {
            run.Admin("12345", "", "tilmelding", "<getprojects>");
            Programs.Until(() =>
            {
                AdminFixture.Click("Sentinel administration", 48, 160);
                AdminFixture.Click("Sentinel administration", 13, 160);
            }, () => run.Count("<setProject><projectname>Diabetes</projectname>") == 1);
            PushFixture.WaitFor(() => run.Row("SynkYdernr", "Regel_Id=2 Ydernr=12345 Tilmeldt=1"), 10);
        }

        [Fact]
        public void PraksissamtykkeShowsTheSignedAgreementAndGemGivesTheNormalScreens()
        {
            // 054321 has no consent in Projects.xml and a signed agreement in Databehandleraftaler.txt.
            run.Admin("054321", "", "praksissamtykke", "<hentydernroptioner");
            // A second click unticks the consent box, so it is clicked again only if the panel did not come.
            Programs.Until(() => AdminFixture.Click("Jeg er dataansvarlig l.*giver", 5, 8),
                () => AdminFixture.Visible("Databehandleraftalen er underskrevet"), 40);
            Programs.Until(() => AdminFixture.Click("&Gem"), () => run.Row("PraksisOption", "Ydernr=054321 Navn=praksissamtykke Vaerdi=true"));
            PushFixture.WaitFor(() => AdminFixture.Visible("Ventende registreringer"), 10);
        }

        [Fact]
        public void OpsaetningStartsTheSyncWhoseTimeSupportReadsAndGemReconnects()
        {
            run.Admin("12345", "", "opsaetning", "Start synkronisering");
            Programs.Until(() => AdminFixture.Click("Start synkronisering"), () => run.Count("<SyncronizeWithCentralServer />") >= 1);

            // The waiting list's label shows the server's LastUpdate; the support tab (typing supportcode1) its rules.
            run.Admin("12345", "", "ventende", "<getwaitingprojects>");
            PushFixture.WaitFor(() => AdminFixture.Visible(DateTime.Now.ToString("yyyy-MM-dd")), 10);
            int queries = run.Count("<tablename>SynkRegel</tablename>");
            Programs.Until(() =>
            {
                if (!AdminFixture.Visible("&Hent"))
                {
                    AdminFixture.Click("Sentinel administration", 400, 8);
                    PushFixture.Run("xdotool", "type supportcode1");
                    AdminFixture.Click("Sentinel administration", 405, 37);
                }
                if (AdminFixture.Visible("&Hent")) AdminFixture.Click("&Hent");
            }, () => run.Count("<tablename>SynkRegel</tablename>") >= queries + 2);

            run.Admin("12345", "", "opsaetning", "Start synkronisering");
            int registers = run.Count("<Register>");
            Programs.Until(() =>
            {
                if (!AdminFixture.Visible("Start synkronisering")) run.Admin("12345", "", "opsaetning", "Start synkronisering");
                AdminFixture.Click("&Gem");
            }, () => run.Count("<Register>") > registers);
        }
    }
}
