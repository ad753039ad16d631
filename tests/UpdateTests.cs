using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Sentinel.Tests
{
    /// <summary>
    /// Update.UpdateSentinel as Client.exe runs it at connect, against the local server stand-in with an updates folder.
    /// </summary>
    public class UpdateTests : IDisposable
    {
        const int ServerPort = 9351, ClientPort = 9350;
        static readonly string dir = AppDomain.CurrentDomain.BaseDirectory;
        readonly string work = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly List<Process> processes = new List<Process>();
        readonly List<string> serverLines = new List<string>();

        void Start(string exe, string args, List<string> lines)
        {
            Process p = Process.Start(new ProcessStartInfo("mono", Path.Combine(dir, exe) + " " + args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            p.BeginOutputReadLine();
            processes.Add(p);
        }

        /// Starts the stand-in on the updates folder and the client with UpdateNewZipDir <work>/clients plus the given settings;
        /// waits for the client's giveStatus line holding report.
        string Run(string settings, string report)
        {
            Directory.CreateDirectory(Path.Combine(work, "clients"));
            File.WriteAllText(Path.Combine(dir, "Client.properties"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><Properties>"
                + "<Property><Key>LocalServerHost</Key><Value>127.0.0.1</Value></Property>"
                + "<Property><Key>LocalServerPort</Key><Value>" + ServerPort + "</Value></Property>"
                + "<Property><Key>ClientPort</Key><Value>" + ClientPort + "</Value></Property>"
                + "<Property><Key>UpdateNewZipDir</Key><Value>" + Path.Combine(work, "clients") + "</Value></Property>" + settings + "</Properties>");
            Start("LocalServer.exe", ServerPort + " --updates " + Path.Combine(work, "updates"), serverLines);
            Start("Client.exe", "", new List<string>());
            Func<string> line = () => { lock (serverLines) return serverLines.FirstOrDefault(l => l.Contains("<giveStatus>") && l.Contains(report)); };
            for (int i = 0; i < 600 && line() == null; i++)
                Thread.Sleep(100);
            Assert.NotNull(line());
            return line();
        }

        public UpdateTests() { Directory.CreateDirectory(Path.Combine(work, "updates")); }

        public void Dispose()
        {
            foreach (Process p in processes)
                if (!p.HasExited) p.Kill();
            File.Delete(Path.Combine(dir, "Client.properties"));
        }

        [Fact]
        public void NewerZipIsDownloadedInPacketsSignalledAndReported()
        {
            byte[] zip = new byte[2500];
            new Random(1).NextBytes(zip);
            File.WriteAllBytes(Path.Combine(work, "updates", "Client_1.0.1.zip"), zip);

            string status = Run("<Property><Key>UpdateBlockSize</Key><Value>1000</Value></Property>", "<success>true</success>");

            Assert.Contains("<version>1.0.1</version><event>Client download</event>", status);
            Assert.Contains("<errornum>-1</errornum>", status);
            Assert.Equal(zip, File.ReadAllBytes(Path.Combine(work, "clients_tmp", "Client_1.0.1.zip")));
            Assert.True(File.Exists(Path.Combine(work, "clients", "new.txt")));
        }

        [Fact]
        public void StoredServiceErrorIsReportedAndClearedAndNoNewerVersionDownloadsNothing()
        {
            File.WriteAllBytes(Path.Combine(work, "updates", "Client_1.0.0.zip"), new byte[10]);

            string status = Run("<Property><Key>UpdateClientErrornum</Key><Value>21</Value></Property>"
                + "<Property><Key>UpdateClientErrormsg</Key><Value>2 files found</Value></Property>", "<errornum>21</errornum>");

            Assert.Contains("<event>Client install</event><success>false</success><comment>2 files found</comment>", status);
            Thread.Sleep(2000);
            lock (serverLines) Assert.Contains(serverLines, l => l.Contains("<getNewSentinelVersionNumber><clientVersion>1.0.0</clientVersion>"));
            Assert.DoesNotContain("UpdateClientErrornum", File.ReadAllText(Path.Combine(dir, "Client.properties")));
            Assert.False(Directory.Exists(Path.Combine(work, "clients_tmp")));
        }
    }
}
