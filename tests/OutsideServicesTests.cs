using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DALVILIX.Common.Services;
using DALVILIX.Common.UrlCrypt;
using dk.dalvilix.Cryptography;
using dk.dalvilix.Util;
using dk.welvelio.Property;
using ReportService;
using Sentinel.Interfaces.SQI;
using SentinelLib.dk.dalvilix.integration.services.onetimelogin;
using Xunit;

namespace Sentinel.Tests
{
    public class OutsideServicesTests
    {
        [Fact]
        public void AgreementCheckTellsSignedFromUnsignedAndUnknown()
        {
            Assert.True(InternalServices.ExternYdernr2Databehandleraftaler("012345", false));
            Assert.False(InternalServices.ExternYdernr2Databehandleraftaler("067890", false));
            Assert.Null(InternalServices.ExternYdernr2Databehandleraftaler("099999", false));
        }

        static string Query(string query, string name)
        {
            return query.TrimStart('?').Split('&').Select(p => p.Split('=')).First(p => p[0] == name)[1];
        }

        static string UrlDecrypt(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            return CryptUtils.Decrypt(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }

        // The steps of Client.SentinelClientService.GetOneTimeLoginUrl for user 012345/AB.
        [Fact]
        public void OneTimeLoginUrlHoldsCredentialsThatDecryptToTheLoginId()
        {
            Integration integration = new Integration { Url = "http://127.0.0.1/onetimelogin" };
            NameValueCollection param = new NameValueCollection();
            param["LoginToken"] = integration.GetOnetimeLoginToken();
            param["LoginType"] = 5.ToString();
            param["LoginId"] = "012345" + "_" + "AB";
            param["Credentials"] = UrlCrypt.Encrypt(param["LoginId"]);
            string credentials = UrlCrypt.Encrypt(UrlCrypt.ToQueryParams(param));

            Uri url = new Uri(integration.GetOnetimeLoginUrl("https://127.0.0.1/journal?x=1", "Sentinel", credentials));
            string login = UrlDecrypt(Uri.UnescapeDataString(Query(url.Query, "credentials")));
            Assert.Equal(param["LoginToken"], Query(login, "LoginToken"));
            Assert.Equal("012345_AB", UrlDecrypt(Uri.UnescapeDataString(Query(login, "Credentials"))));
        }

        [Fact]
        public void SessionIdAndReportListComeFromTheServicesTheSettingsName()
        {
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
