/*
 * Starts a ReportServer on a free loopback port that serves a temporary folder holding two report
 * files. It points both service URL settings at that server. It then checks for a 32-digit hex
 * session id and a sorted report list built from the file names. The finally block removes both
 * settings and the folder, so they do not outlast the test.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using dk.dalvilix.Util;
using dk.welvelio.Property;
using ReportService;
using Sentinel.Interfaces.SQI;
using Xunit;

namespace Sentinel.Tests
{
    public class OutsideServicesTests
    {
        [Fact]
        public void SessionIdAndReportListComeFromTheServicesTheSettingsName()
        {
            // Port 0 makes the system pick a free port, and the listener is stopped at once so
            // ReportServer can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Diabetes.html"), "<h1>Diabetes</h1>");
            File.WriteAllText(Path.Combine(folder, "Astma KOL.html"), "<h1>KOL</h1>");
            try
            {
                using (new ReportServer(port, folder))
                {
                    Props.Add(DivUtil.SessionIdServiceUrlPropName, "http://127.0.0.1:" + port + "/sessionsid.php");
                    Props.Add(DivUtil.Direkte_linkServiceUrlPropName, "http://127.0.0.1:" + port + "/direkte_link.php");
                    Assert.Matches("^[0-9a-f]{32}$", DivUtil.GetSessionsId().Trim());

                    var rapporter = SQIHelper.GetDalviLixRapportListe("db1", "012345", "AB", "0101011234");
                    // The list comes from the file names without extension, with Astma KOL first
                    // and its space kept.
                    Assert.Equal(new[] { "Astma KOL", "Diabetes" }, rapporter);
                    Assert.Contains("<Navn>Astma KOL</Navn>", SQIHelper.CreateRapportMenuResponse("1", rapporter));
                }
            }
            finally
            {
                Props.Remove(DivUtil.SessionIdServiceUrlPropName);
                Props.Remove(DivUtil.Direkte_linkServiceUrlPropName);
                Directory.Delete(folder, true);
            }
        }
    }
}
