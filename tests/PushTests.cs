using System;
using System.Linq;
using Xunit;

namespace Sentinel.Tests
{
    /// <summary>
    /// The local server stand-in and Client.exe as processes, started once; the stand-in pushes what is
    /// written to its input (Client.reply, as the server calls it).
    /// </summary>
    public class PushFixture : Programs
    {
        public PushFixture() : base(9571, 9570) { WaitFor(() => Count("<KeepAlive>") >= 1, 40); }
    }

    /// <summary>
    /// Server-pushed messages (Client.gui_reply) and the questionnaire a journal insert triggers.
    /// </summary>
    [Collection("Client.exe")]
    public class PushTests : IClassFixture<PushFixture>
    {
        readonly PushFixture run;

        public PushTests(PushFixture fixture) { run = fixture; }

        /// <summary>A runonclient script that reports the client's status text as a Haendelse through the client's services.</summary>
        const string StatusScript = "<runonclient><Context><kode>status</kode></Context><Script><Method><Service><Type>dk.dalvilix.Script.XmlScript.ISentinelClientService, dk</Type></Service>"
            + "registrerHaendelse4<String>2024-05-01T10:00:00</String><String>12345</String><String>AB</String><String></String><String></String><String>0101011234</String>"
            + "<Var>kode</Var><Method><Service><Type>Sentinel.Client, Client</Type></Service>getStatusText</Method></Method></Script></runonclient>";

        [Fact]
        public void NoticesAndAdvisoriesShowPopupsWhoseClickOpensTheAdminWindow()
        {
            // The notification's header becomes the popup's window title, which is what the wait
            // looks for.
            run.Push("<notification><header>Hej fra serveren</header><text>Test</text></notification>");
            PushFixture.WaitFor(() => PushFixture.Window("Hej fra serveren"), 10);
            // Each practice advisory is followed by a wait for its own popup title before the next
            // push.
            run.Push("<adviserompraksisoptioner><ydernr>12345</ydernr><initialer>AB</initialer></adviserompraksisoptioner>");
            PushFixture.WaitFor(() => PushFixture.Window("Praksis ops"), 10);
            run.Push("<adviserompraksissamtykke><ydernr>12345</ydernr><initialer>AB</initialer></adviserompraksissamtykke>");
            PushFixture.WaitFor(() => PushFixture.Window("Praksis samtykke"), 10);
            // 067890 has not signed the agreement (Databehandleraftaler.txt).
            run.Push("<adviseromtjekdatabehandleraftale><ydernr>067890</ydernr><initialer>AB</initialer></adviseromtjekdatabehandleraftale>");
            PushFixture.WaitFor(() => PushFixture.Window("Ny Databehandleraftale"), 10);

            // This waiting-projects advisory names a cpr and gives counts per ydernr and per
            // initialer; its popup is the one clicked below.
            run.Push("<advis_ventende_projekter_for_cpr><ydernr>12345</ydernr><initialer>AB</initialer><cpr>0101011235</cpr><countYdernr>2</countYdernr><countInitialer>1</countInitialer></advis_ventende_projekter_for_cpr>");
            PushFixture.WaitFor(() => PushFixture.Window("Ventende registreringer"), 10);
            Programs.Until(() => PushFixture.Click("Ventende registreringer", 20, 20),
                () => run.Count("<getwaitingprojects><ydernr>12345</ydernr><initialer></initialer><cpr>0101011235</cpr>") >= 1);
            PushFixture.WaitFor(() => PushFixture.Window("Sentinel administration"), 10);
        }

        [Fact]
        public void AdminstrerAndUdfoerKommandoActAsFromTheJournal()
        {
            // An adminstrer push with kontekst udfyldte makes the client send a request naming the
            // cpr, which the wait detects by its cprnr element.
            run.Push("<adminstrer><ydernr>12345</ydernr><initialer>AB</initialer><cpr>0101011236</cpr><kontekst>udfyldte</kontekst></adminstrer>");
            PushFixture.WaitFor(() => run.Count("<cprnr>0101011236</cprnr>") >= 1, 20);
            // The kommandokode is a command with a query-style argument; FrameldProjekt for Astma
            // must give exactly one subProject request, so a repeated send would also fail the
            // check.
            run.Push("<udfoerkommando><interfacetoken></interfacetoken><ydernr>12345</ydernr><initialer>AB</initialer><egenlaegeydernr></egenlaegeydernr>"
                + "<egenlaegeinitialer></egenlaegeinitialer><cpr></cpr><kommandokode>FrameldProjekt?projektnavn=Astma</kommandokode></udfoerkommando>");
            PushFixture.WaitFor(() => run.Count("<subProject><projectname>Astma</projectname><ydernr>12345</ydernr>") == 1, 10);
        }

        [Fact]
        public void KeepAliveStatusSetsTheStatusTextAndAnErrorReconnectsWhichARunOnClientScriptReports()
        {
            // An error status makes the client register again at once, so its text does not last long enough to be read.
            int registers = run.Count("<Register>");
            // Status 1 is counted a success here only if the Register count rises above the
            // baseline taken just before the push.
            run.Push("<keepalive><Status>1</Status></keepalive>");
            PushFixture.WaitFor(() => run.Count("<Register>") > registers, 30);
            // Each pair holds a status code and a piece of the status text the client should show
            // for it, checked in turn for 100, 31 and 10.
            foreach (var status in new[] { Tuple.Create(100, "Datafangst er aktivt slået fra"), Tuple.Create(31, "der ikke er logget bruger"), Tuple.Create(10, "Sentinelklienten ok") })
            {
                int keepAlives = run.Count("<KeepAlive>");
                // The push also carries a ServerToken. The status text is read only once at least
                // two more KeepAlive lines than the pre-push count have been seen.
                run.Push("<keepalive><Status>" + status.Item1 + "</Status><ServerToken>Server?DB_Id=Klinik1</ServerToken></keepalive>");
                PushFixture.WaitFor(() => run.Count("<KeepAlive>") >= keepAlives + 2, 20);
                int reports = run.Count("<StringValue>status</StringValue>");
                // The script passes getStatusText's result to registrerHaendelse4 under kode
                // status. Exactly one new report must arrive, and the newest printed one (Last) is
                // checked for the expected text.
                run.Push(StatusScript);
                PushFixture.WaitFor(() => run.Count("<StringValue>status</StringValue>") == reports + 1, 10);
                Assert.Contains(status.Item2, run.Printed("<StringValue>status</StringValue>").Last());
            }
        }

        static string Query(string query, string name)
        {
            // Returns the value of the first key=value pair called name, with or without a leading
            // '?': for "?a=1&credentials=xyz" and "credentials" it gives "xyz". A value is cut at
            // any further '=', and a missing name makes First throw.
            return query.TrimStart('?').Split('&').Select(p => p.Split('=')).First(p => p[0] == name)[1];
        }

        static string UrlDecrypt(string s)
        {
            // Maps the URL-safe Base64 alphabet back to the standard one and restores the '='
            // padding before decrypting: a length of 10 gets (4 - 10 % 4) % 4 = 2 padding
            // characters, a length of 12 gets (4 - 0) % 4 = 0.
            s = s.Replace('-', '+').Replace('_', '/');
            return dk.dalvilix.Cryptography.CryptUtils.Decrypt(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }

        [Fact]
        public void RunOnClientScriptGetsAOneTimeLoginUrlWhoseCredentialsDecryptToTheLoggedInUser()
        {
            run.Journal.logInd("", "12345", "AB");
            PushFixture.WaitFor(() => run.Count("<getprojects>") >= 1, 10);
            // Same shape as StatusScript, but with kode otl and GetOneTimeLoginUrl given a login
            // address and a target address. The resulting URL is stored as the event data.
            run.Push("<runonclient><Context><kode>otl</kode></Context><Script><Method><Service><Type>dk.dalvilix.Script.XmlScript.ISentinelClientService, dk</Type></Service>"
                + "registrerHaendelse4<String>2024-05-01T10:00:00</String><String>12345</String><String>AB</String><String></String><String></String><String>0101011234</String>"
                + "<Var>kode</Var><Method><Service><Type>dk.dalvilix.Script.XmlScript.ISentinelClientService, dk</Type></Service>GetOneTimeLoginUrl"
                + "<String>http://127.0.0.1/onetimelogin</String><String>https://127.0.0.1/journal?x=1</String></Method></Method></Script></runonclient>");
            PushFixture.WaitFor(() => run.Count("<StringValue>otl</StringValue>") == 1, 10);

            string insert = run.Printed("<StringValue>otl</StringValue>")[0];
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // The printed line may carry text before the XML, so parsing starts at its first '<'.
            doc.LoadXml(insert.Substring(insert.IndexOf('<')));
            // translate lowers only H and D, so the field matches whether it is named
            // HaendelsesData or haendelsesdata.
            Uri url = new Uri(doc.SelectSingleNode("//DataElement[translate(FieldName,'HD','hd')='haendelsesdata']/StringValue").InnerText);
            // There are two layers. The URL's credentials parameter decrypts to a query string,
            // and that query's Credentials parameter decrypts to ydernr and initialer joined by
            // '_', here 12345_AB.
            string login = UrlDecrypt(Uri.UnescapeDataString(Query(url.Query, "credentials")));
            Assert.Equal("12345_AB", UrlDecrypt(Uri.UnescapeDataString(Query(login, "Credentials"))));
        }

        [Fact]
        public void JournalOpenChangesThePatientTheToolsHear()
        {
            run.Journal.logInd("", "12345", "AB");
            // The tool window title shows ydernr, initialer, then the open patient's cpr, or '-'
            // when none is open. This wait is for the logged-in state with no patient.
            PushFixture.WaitFor(() => PushFixture.Window("KOL-vaerktoej: 12345 AB / -"), 20);
            // Opening and then closing the journal for a cpr must switch the title to that cpr and
            // back to '-'.
            run.Push("<journalaabenchanged><ydernr>12345</ydernr><initialer>AB</initialer><cpr>0101011237</cpr><aaben>true</aaben></journalaabenchanged>");
            PushFixture.WaitFor(() => PushFixture.Window("KOL-vaerktoej: 12345 AB / 0101011237"), 10);
            run.Push("<journalaabenchanged><ydernr>12345</ydernr><initialer>AB</initialer><cpr>0101011237</cpr><aaben>false</aaben></journalaabenchanged>");
            PushFixture.WaitFor(() => PushFixture.Window("KOL-vaerktoej: 12345 AB / -"), 10);
        }

        [Fact]
        public void TriggeringInsertOpensTheQuestionnaireWhoseAnswerTheServerStores()
        {
            // Both inserts for the same cpr must return 0; the questionnaire window is awaited
            // only after the second.
            Assert.Equal(0, run.Journal.indsaetDiagnose("", "T1", "12345", "AB", "0101011238", "T90", "Sukkersyge"));
            Assert.Equal(0, run.Journal.indsaetDiagnose("", "T2", "12345", "AB", "0101011238", "R95", "KOL"));
            PushFixture.WaitFor(() => PushFixture.Window("KOL-kvalitet"), 20);
            // Clicks a fixed point inside the window before typing. The final assertion shows the
            // first typed value stored as FEV1 and the value typed after Tab as Rygestatus.
            PushFixture.Click("KOL-kvalitet", 200, 176);
            PushFixture.Run("xdotool", "type 1,8");
            PushFixture.Run("xdotool", "key Tab");
            PushFixture.Run("xdotool", "type ryger");
            Programs.Until(() => PushFixture.Click("KOL-kvalitet", 200, 238), () => run.Count("<Update><DataRecord><TableName>KOL</TableName>") == 1);
            PushFixture.WaitFor(() => !PushFixture.Window("KOL-kvalitet"), 10);
            run.Push("rows Registrering");
            PushFixture.WaitFor(() => run.Count("row Registrering:") >= 1, 10);
            Assert.Contains(run.Printed("row Registrering:"), r => r.Contains("Cpr=0101011238") && r.Contains("Besvaret=1") && r.Contains("Svar=FEV1=1,8; Rygestatus=ryger"));
        }
    }
}
