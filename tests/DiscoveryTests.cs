using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Sentinel.Tests
{
    /// <summary>
    /// Client.exe started with an empty LocalServerHost searches 127.0.0.1:9052 (Client.FindLocalServer) and picks
    /// among the stand-ins that answer (gui_FindServersSuccess / gui_FindServersFailure); the FindServer dialog is
    /// found and worked on the test's X display with xdotool.
    /// </summary>
    public class DiscoveryTests : IDisposable
    {
        const int ClientPort = 9250, PortA = 9251, PortB = 9261;
        static readonly string dir = AppDomain.CurrentDomain.BaseDirectory;
        readonly List<Process> processes = new List<Process>();
        readonly Dictionary<int, string> output = new Dictionary<int, string>();

        Process Start(string exe, string args)
        {
            Process p = Process.Start(new ProcessStartInfo("mono", Path.Combine(dir, exe) + " " + args)
                { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            p.OutputDataReceived += (s, e) => { lock (output) output[p.Id] = output.ContainsKey(p.Id) ? output[p.Id] + e.Data : e.Data; };
            p.BeginOutputReadLine();
            processes.Add(p);
            return p;
        }

        Process StartServer(int port, string ydernumre)
        {
            Process p = Start("LocalServer.exe", port + " " + ydernumre);
            WaitFor(() => Printed(p, "listening on"), 20);
            Thread.Sleep(500);
            return p;
        }

        bool Printed(Process p, string text) { lock (output) return output.ContainsKey(p.Id) && output[p.Id].Contains(text); }

        Process StartClient(string usedYdernr)
        {
            File.WriteAllText(Path.Combine(dir, "Client.properties"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><Properties>"
                + "<Property><Key>ClientPort</Key><Value>" + ClientPort + "</Value></Property>"
                + "<Property><Key>DiscoveryAddress</Key><Value>127.0.0.1</Value></Property>"
                + "<Property><Key>UsedYdernr</Key><Value>" + usedYdernr + "</Value></Property></Properties>");
            return Start("Client.exe", "");
        }

        static string Xdotool(string args)
        {
            Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true });
            string o = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            return o;
        }

        /// Waits for the dialog showing the label text, then clicks at (x, y) in the dialog, typing text first when given.
        static void Dialog(string label, int x, int y, string text = null)
        {
            WaitFor(() => Xdotool("search --name \"" + label + "\"") != "", 30);
            string w = Xdotool("search --name \"efter Server$\"");
            if (text != null)
            {
                Xdotool("mousemove --window " + w + " 180 170 click 1");
                Xdotool("type " + text);
            }
            Thread.Sleep(300);
            Xdotool("mousemove --window " + w + " " + x + " " + y + " click 1");
        }

        const int SoegX = 105, AfbrydX = 235, ButtonY = 220;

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
        public void OneServerIsFoundSavedAndConnected()
        {
            Process a = StartServer(PortA, "11111");
            StartClient("");
            WaitFor(() => Printed(a, "<Register>"), 30);
            string settings = File.ReadAllText(Path.Combine(dir, "Client.properties"));
            Assert.Matches("LocalServerHost</Key>\\s*<Value>127.0.0.1<", settings);
            Assert.Matches("LocalServerPort</Key>\\s*<Value>" + PortA + "<", settings);
        }

        [Fact]
        public void SeveralWithoutMatchAskForTheYdernrAndSoegConnectsToThatOne()
        {
            Process a = StartServer(PortA, "11111");
            Process b = StartServer(PortB, "22222");
            StartClient("99999");
            Dialog("Der er fundet flere Servere!", SoegX, ButtonY, "22222");
            WaitFor(() => Printed(b, "<Register>"), 30);
            Assert.False(Printed(a, "<Register>"));
        }

        [Fact]
        public void OneServerWithOtherYdernrIsNotFoundAndSoegTakesItWithoutYdernr()
        {
            Process a = StartServer(PortA, "11111");
            StartClient("99999");
            Dialog("Der er IKKE fundet Servere!", SoegX, ButtonY);
            WaitFor(() => Printed(a, "<Register>"), 30);
        }

        [Fact]
        public void NoAnswerSaysNoneFoundAndAfbrydEndsTheClient()
        {
            Process client = StartClient("");
            Dialog("Der er IKKE fundet Servere!", AfbrydX, ButtonY);
            Assert.True(client.WaitForExit(20000));
        }
    }
}
