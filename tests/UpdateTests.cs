using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Sentinel.Tests
{
    /// <summary>
    /// Update.UpdateSentinel as Client.exe runs it at connect, against the local server stand-in with an updates folder.
    /// </summary>
    public class UpdateTests : Programs
    {
        const int ServerPort = 9351, ClientPort = 9350;
        /// <summary>
        /// A new folder per test instance, so each test sees only its own updates and clients
        /// folders.
        /// </summary>
        readonly string work = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        /// Starts the stand-in on the updates folder and the client with UpdateNewZipDir <work>/clients plus the given settings;
        /// waits for the client's giveStatus line holding report.
        string Status(string settings, string report)
        {
            // Status returns the first giveStatus line that contains report, waiting up to 60 for
            // it.
            Directory.CreateDirectory(Path.Combine(work, "clients"));
            Start(ServerPort, ClientPort, " --updates " + Path.Combine(work, "updates"), Property("UpdateNewZipDir", Path.Combine(work, "clients")) + settings);
            Func<string> line = () => Printed("<giveStatus>").FirstOrDefault(l => l.Contains(report));
            WaitFor(() => line() != null, 60);
            return line();
        }

        public UpdateTests() { Directory.CreateDirectory(Path.Combine(work, "updates")); }

        [Fact]
        public void NewerZipIsDownloadedInPacketsSignalledAndReported()
        {
            // 2500 bytes from a fixed seed, more than one UpdateBlockSize of 1000, so the download
            // takes several packets; the bytes must arrive unchanged.
            byte[] zip = new byte[2500];
            new Random(1).NextBytes(zip);
            File.WriteAllBytes(Path.Combine(work, "updates", "Client_1.0.1.zip"), zip);

            string status = Status("<Property><Key>UpdateBlockSize</Key><Value>1000</Value></Property>", "<success>true</success>");

            // Reported as a successful Client download of 1.0.1 with errornum -1. The zip lands in
            // the clients_tmp sibling, and new.txt signals it.
            Assert.Contains("<version>1.0.1</version><event>Client download</event>", status);
            Assert.Contains("<errornum>-1</errornum>", status);
            Assert.Equal(zip, File.ReadAllBytes(Path.Combine(work, "clients_tmp", "Client_1.0.1.zip")));
            Assert.True(File.Exists(Path.Combine(work, "clients", "new.txt")));
        }

        [Fact]
        public void PacketRefusedPartwayIsReportedAsAFailedDownload()
        {
            string zip = Path.Combine(work, "updates", "Client_1.0.1.zip");
            // 5000 bytes at a block size of 10 means many packets, so the deletion started below
            // happens while the download is still under way.
            File.WriteAllBytes(zip, new byte[5000]);
            // Once the zip is gone the stand-in answers its packets with value 1.
            new Thread(() => { while (Server == null || Count("<getClientPacket>") == 0) Thread.Sleep(20); File.Delete(zip); }) { IsBackground = true }.Start();

            // Two retries, 100 apart, end the download as a failure.
            string status = Status(Property("UpdateBlockSize", 10) + Property("UpdateRetryCommunicate", 2)
                + Property("UpdateRetryWaitCommunicate", 100), "<event>Client download</event>");

            Assert.Contains("<success>false</success>", status);
            // A failed download leaves no signal for the service.
            Assert.False(File.Exists(Path.Combine(work, "clients", "new.txt")));
        }

        [Fact]
        public void StoredServiceErrorIsReportedAndClearedAndNoNewerVersionDownloadsNothing()
        {
            File.WriteAllBytes(Path.Combine(work, "updates", "Client_1.0.0.zip"), new byte[10]);

            // Error 21 and its message are stored as the service would store them.
            string status = Status("<Property><Key>UpdateClientErrornum</Key><Value>21</Value></Property>"
                + "<Property><Key>UpdateClientErrormsg</Key><Value>2 files found</Value></Property>", "<errornum>21</errornum>");

            // The stored error is reported as a failed Client install, with the message as
            // comment.
            Assert.Contains("<event>Client install</event><success>false</success><comment>2 files found</comment>", status);
            Thread.Sleep(2000);
            lock (Server.Lines) Assert.Contains(Server.Lines, l => l.Contains("<getNewSentinelVersionNumber><clientVersion>1.0.0</clientVersion>"));
            // The error keys are removed from the client's settings after reporting, and the
            // absence of clients_tmp shows that nothing was downloaded.
            Assert.DoesNotContain("UpdateClientErrornum", File.ReadAllText(Path.Combine(Dir, "Client.properties")));
            Assert.False(Directory.Exists(Path.Combine(work, "clients_tmp")));
        }
    }
}
