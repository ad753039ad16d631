/*
 * Drives Client.exe's journal interface end to end. JournalFixture starts LocalServer.exe and
 * Client.exe once for the class through the Programs base, and points the client's session-id and
 * direct-link URLs at ReportPort. Each test calls the fixture's remoting proxy, then polls the
 * server process's printed lines or the display's window list until the expected effect appears.
 * Rows asks the server process to print a table's rows. Because the processes are shared, printed
 * lines pile up across tests, so the assertions count distinctive markers rather than totals.
 */
using System.IO;
using dk.dalvilix.Util;
using ReportService;
using Xunit;

namespace Sentinel.Tests
{
    /// <summary>
    /// The local server stand-in and Client.exe as processes, started once for the class.
    /// </summary>
    public class JournalFixture : Programs
    {
        /// <summary>
        /// Both service URLs point at this port, and only the report test opens a ReportServer on
        /// it.
        /// </summary>
        public const int ReportPort = 9274;

        public JournalFixture()
        {
            // The server process gets port 9273 and no extra arguments. The two appended Property
            // strings join the client settings, so Client.properties also carries both URLs built
            // from ReportPort.
            Start(9273, 9272, "", Property(DivUtil.SessionIdServiceUrlPropName, "http://127.0.0.1:" + ReportPort + "/sessionsid.php")
                + Property(DivUtil.Direkte_linkServiceUrlPropName, "http://127.0.0.1:" + ReportPort + "/direkte_link.php"));
            // Blocks until the server process has printed at least one KeepAlive line, allowing up
            // to 40 s. WaitFor asserts on timeout, so the fixture itself fails if none comes.
            WaitFor(() => Count("<KeepAlive>") >= 1, 40);
        }

        /// <summary>The stand-in's rows of the table ("rows" typed on its input).</summary>
        public string[] Rows(string table, int expected)
        {
            // The line "rows <table>" goes to the server process's standard input, and each row
            // comes back as a printed line beginning "row <table>:".
            Push("rows " + table);
            // Waits only until at least expected lines exist, so expected must be the full row
            // count or later rows can be missed by the snapshot below.
            WaitFor(() => Count("row " + table + ":") >= expected, 10);
            string[] rows = Printed("row " + table + ":");
            // Removes every "row " line of any table, under the same lock the output handler
            // takes, so a later Rows call cannot be satisfied by old lines.
            lock (Server.Lines) Server.Lines.RemoveAll(l => l.StartsWith("row "));
            return rows;
        }
    }

    /// <summary>
    /// The journal system's calls, through the client's JournalInterface over remoting as a journal makes them.
    /// </summary>
    [Collection("Client.exe")]
    public class JournalTests : IClassFixture<JournalFixture>
    {
        readonly JournalFixture run;
        /// <summary>
        /// One proxy is shared by every test in the class, so records written by one test stay
        /// visible to the others.
        /// </summary>
        readonly ISentinelInterfaceInternal journal;

        public JournalTests(JournalFixture fixture)
        {
            run = fixture;
            journal = fixture.Journal;
        }

        [Fact]
        public void SystemLoginRefusesAWrongKeyAndNamesTheSystem()
        {
            // A wrong key and an empty key are both expected to return 1. Only systemLogin2
            // carries a version, and that name and version must reach the server process exactly
            // once.
            Assert.Equal(1, journal.systemLogin("Medicare", "forkert-noegle"));
            Assert.Equal(1, journal.systemLogin2("Medicare", "forkert-noegle", "7.1"));
            Assert.Equal(1, journal.systemLogin("Medicare", ""));
            JournalFixture.WaitFor(() => run.Count("<SystemName><name>Medicare</name><version>7.1</version>") == 1, 10);
        }

        [Fact]
        public void RecordsAreStoredDeletesMarkThemAndTheStamdataBatchFillsThePatient()
        {
            // Both diagnoses share yder number, initials and CPR. After D1 is deleted, Rows still
            // expects two Diagnose rows, so deletion is checked as Slettet=1 on the T90 row rather
            // than as removal.
            Assert.Equal(0, journal.indsaetDiagnose("", "D1", "12345", "AB", "0101011234", "T90", "Sukkersyge"));
            Assert.Equal(0, journal.indsaetDiagnose("", "D2", "12345", "AB", "0101011234", "R95", "KOL"));
            Assert.Equal(0, journal.sletDiagnose("", "D1"));
            Assert.Equal(0, journal.medicinOpdateret("", "12345", "AB", "54321", "CD", "0101011234"));
            // startStamdata, indsaetStamdata and slutStamdata make one batch. The wait for
            // SlutStamdata keeps the table reads from running before the batch has reached the
            // server process.
            journal.startStamdata("", "12345");
            journal.indsaetStamdata("", "12345", "0202021234", "Jens", "Hansen", "12345", "84");
            journal.slutStamdata("", "12345");
            JournalFixture.WaitFor(() => run.Count("<SlutStamdata>") == 1, 10);

            string[] diagnoses = run.Rows("Diagnose", 2);
            Assert.Equal(2, diagnoses.Length);
            Assert.Contains(diagnoses, r => r.Contains("Slettet=1") && r.Contains("IcpcKode=T90"));
            Assert.Contains(diagnoses, r => r.Contains("Slettet=0") && r.Contains("IcpcKode=R95"));
            Assert.Contains("Initialer=AB EgenlaegeYdernr=54321 EgenlaegeInitialer=CD Cpr=0101011234 HaendelsesKode=medicinOpdateret", run.Rows("Haendelse", 1)[0]);
            // At least two PatientPopulation rows are awaited, and one of them must carry the
            // batch's CPR and first name.
            Assert.Contains(run.Rows("PatientPopulation", 2), r => r.Contains("Cpr=0202021234") && r.Contains("Fornavn=Jens"));
            // The second argument of startStamdata shows up as the Version element of the printed
            // message.
            Assert.Equal(1, run.Count("<startStamdata><Version>12345</Version>"));
        }

        [Fact]
        public void LoginShowsTheEnrolledProjectsToolForTheUser()
        {
            // After logInd, a window titled with the enrolled project's tool, yder number and
            // initials must appear. Diabetes, which hentData lists as not enrolled, must get no
            // window.
            Assert.Equal(0, journal.logInd("", "12345", "AB"));
            JournalFixture.WaitFor(() => JournalFixture.Windows().Contains("\"KOL-vaerktoej: 12345 AB"), 20);
            Assert.DoesNotContain("Diabetes", JournalFixture.Windows());
        }

        [Fact]
        public void AdministrerOpensTheGivenScreenOrForwardsForAnotherClient()
        {
            // With an empty first argument the client itself requests GetProjectsForUpdate and an
            // administration window opens.
            Assert.Equal(0, journal.administrer5("", "12345", "AB", "0101011234", "udfyldte"));
            JournalFixture.WaitFor(() => run.Count("<GetProjectsForUpdate><ydernr>12345</ydernr>") == 1, 20);
            Assert.Contains("\"Sentinel administration\"", JournalFixture.Windows());
            // With "PC02_1" as the first argument, the request instead reaches the server process
            // as Adminstrer with onbehalfof set to that value.
            Assert.Equal(0, journal.administrer5("PC02_1", "12345", "AB", "", "editering"));
            JournalFixture.WaitFor(() => run.Count("<Adminstrer onbehalfof=\"PC02_1\">") == 1, 10);
        }

        [Fact]
        public void HentDataAnswersTheProjectsOrAnError()
        {
            // Hent_Projekter answers with enrolled projects under Tilmeldte and the others under
            // IkkeTilmeldte. An unknown token yields error code 30, and an unknown asynchronous id
            // yields error code 20.
            string projects = journal.hentData("", "", "12345", "AB", "", "", "", "Hent_Projekter", 20000);
            Assert.Contains("<Tilmeldte><Projekt><Navn>KOL</Navn>", projects);
            Assert.Contains("<IkkeTilmeldte><Projekt><Navn>Diabetes</Navn>", projects);
            Assert.Contains("<Kode>30</Kode>", journal.hentData("", "", "12345", "AB", "", "", "", "Hent_Ukendt", 20000));
            Assert.Contains("<Kode>20</Kode>", journal.hentAsynkResultat("", "", "ukendt-id", 100));
        }

        [Fact]
        public void TheReportListNamesTheServedReportsAndVisRapportOpensOneForAnEmptyInterfaceToken()
        {
            string folder = Path.Combine(JournalFixture.Dir, "Rapporter");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Diabetes.html"), "<h1>Diabetes</h1>");
            // The using block limits this ReportServer on ReportPort to this test; it serves the
            // folder at the URLs the fixture configured.
            using (new ReportServer(JournalFixture.ReportPort, folder))
            {
                // The report name Diabetes comes from the served file Diabetes.html.
                Assert.Contains("<Rapport><Navn>Diabetes</Navn>", journal.hentData("", "", "12345", "AB", "", "", "0101011234", "Hent_Rapport_Liste", 20000));
                // VisRapport with the report name returns 0, and then a window titled "Åbner
                // rapport" must open.
                Assert.Equal(0, journal.udfoerKommando("", "", "12345", "AB", "", "", "", "VisRapport?rapportnavn=Diabetes"));
                JournalFixture.WaitFor(() => JournalFixture.Window("Åbner rapport"), 20);
            }
        }

        [Fact]
        public void UdfoerKommandoRunsClientCommandsForwardsServerOnesAndRefusesOthers()
        {
            // TilmeldProjekt runs in the client, which sends setProject for Astma. Server_Kommando
            // is passed on as a kommandokode element. A token containing a space and "!" returns
            // 10.
            Assert.Equal(0, journal.udfoerKommando("", "", "12345", "AB", "", "", "", "TilmeldProjekt?projektnavn=Astma"));
            JournalFixture.WaitFor(() => run.Count("<setProject><projectname>Astma</projectname>") == 1, 10);
            Assert.Equal(0, journal.udfoerKommando("", "", "12345", "AB", "", "", "", "Server_Kommando"));
            JournalFixture.WaitFor(() => run.Count("<kommandokode>Server_Kommando</kommandokode>") == 1, 10);
            Assert.Equal(10, journal.udfoerKommando("", "", "12345", "AB", "", "", "", "intet token!"));
        }
    }
}
