using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Threading;
using Xunit;

namespace Sentinel.Tests
{
    /// <summary>
    /// Client.exe as a user starts it, against the local server stand-in, both as processes.
    /// </summary>
    [Collection("Client.exe")]
    public class ClientTests : IDisposable
    {
        const int ServerPort = 9151, ClientPort = 9150;
        static readonly string dir = AppDomain.CurrentDomain.BaseDirectory;
        readonly List<Process> processes = new List<Process>();

        /// A running program and the lines it printed so far.
        class Run
        {
            public Process Process;
            public readonly List<string> Lines = new List<string>();
            public int Count(string text) { lock (Lines) return Lines.Count(l => l.Contains(text)); }
        }

        Run Start(string exe, string args)
        {
            Run run = new Run();
            ProcessStartInfo info = new ProcessStartInfo("mono", exe + " " + args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            run.Process = Process.Start(info);
            run.Process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (run.Lines) run.Lines.Add(e.Data); };
            run.Process.BeginOutputReadLine();
            processes.Add(run.Process);
            return run;
        }

        Run StartServer() { return Start(Path.Combine(dir, "LocalServer.exe"), ServerPort.ToString()); }

        Run StartClient()
        {
            File.WriteAllText(Path.Combine(dir, "Client.properties"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><Properties>"
                + "<Property><Key>LocalServerHost</Key><Value>127.0.0.1</Value></Property>"
                + "<Property><Key>LocalServerPort</Key><Value>" + ServerPort + "</Value></Property>"
                + "<Property><Key>ClientPort</Key><Value>" + ClientPort + "</Value></Property></Properties>");
            return Start(Path.Combine(dir, "Client.exe"), "");
        }

        static void WaitFor(Func<bool> done, int seconds)
        {
            for (int i = 0; i < seconds * 10 && !done(); i++)
                Thread.Sleep(100);
            Assert.True(done());
        }

        public void Dispose()
        {
            foreach (Process p in processes)
                if (!p.HasExited) p.Kill();
            File.Delete(Path.Combine(dir, "Client.properties"));
        }

        [Fact]
        public void StartRegistersKeepsAliveAndTheJournalsExitUnregistersAndEnds()
        {
            Run server = StartServer();
            Run client = StartClient();
            WaitFor(() => server.Count("<Register>") == 1, 30);
            WaitFor(() => server.Count("<KeepAlive>") >= 2, 30);
            Assert.Contains("er startet og lytter paa port " + ClientPort, File.ReadAllText(Path.Combine(dir, "Client.log")));

            // lukSentinel takes the tray's Afslut path: Client.gui_lukSentinel.
            if (ChannelServices.GetChannel("http client") == null)
                ChannelServices.RegisterChannel(new HttpClientChannel(), false);
            ISentinelInterfaceInternal journal = (ISentinelInterfaceInternal)Activator.GetObject(typeof(ISentinelInterfaceInternal),
                "http://127.0.0.1:" + ClientPort + "/SentinelClient/JournalInterface");
            Assert.Equal(0, journal.lukSentinel(""));
            WaitFor(() => server.Count("<Unregister") == 1, 20);
            Assert.True(client.Process.WaitForExit(20000));
        }

        [Fact]
        public void LostServerIsFoundAgainWhenItIsBack()
        {
            Run server = StartServer();
            StartClient();
            WaitFor(() => server.Count("<KeepAlive>") >= 1, 40);
            server.Process.Kill();
            Thread.Sleep(12000);
            Run again = StartServer();
            WaitFor(() => again.Count("<Register>") == 1, 40);
            WaitFor(() => again.Count("<KeepAlive>") >= 1, 20);
        }
    }
}
