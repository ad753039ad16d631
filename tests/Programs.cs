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
    /// A program started with mono from the test folder, its input and output redirected, and the lines it printed so far.
    /// </summary>
    public class Started
    {
        public readonly Process Process;
        public readonly List<string> Lines = new List<string>();

        public Started(string exe, string args)
        {
            Process = Process.Start(new ProcessStartInfo("mono", Path.Combine(Programs.Dir, exe) + " " + args)
                { WorkingDirectory = Programs.Dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            Process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Lines) Lines.Add(e.Data); };
            Process.BeginOutputReadLine();
        }

        /// <summary>The lines so far that contain text.</summary>
        public string[] Printed(string text) { lock (Lines) return Lines.Where(l => l.Contains(text)).ToArray(); }

        public int Count(string text) { return Printed(text).Length; }
    }

    /// <summary>
    /// The local server stand-in and Client.exe as processes on the given ports (Client.properties pointing the client
    /// at the stand-in), the client's JournalInterface over remoting; all are killed and Client.properties deleted on Dispose.
    /// </summary>
    public class Programs : IDisposable
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        readonly List<Started> started = new List<Started>();
        public Started Server, Client;
        public ISentinelInterfaceInternal Journal;

        protected Programs() { }

        public Programs(int serverPort, int clientPort) { Start(serverPort, clientPort, "", ""); }

        /// <summary>Starts the stand-in with serverPort + serverArgs and the client with the given extra settings.</summary>
        protected void Start(int serverPort, int clientPort, string serverArgs, string settings)
        {
            Server = Start("LocalServer.exe", serverPort + serverArgs);
            Settings(Property("LocalServerHost", "127.0.0.1") + Property("LocalServerPort", serverPort) + Property("ClientPort", clientPort) + settings);
            Client = Start("Client.exe", "");
            if (ChannelServices.GetChannel("http client") == null)
                ChannelServices.RegisterChannel(new HttpClientChannel(), false);
            Journal = (ISentinelInterfaceInternal)Activator.GetObject(typeof(ISentinelInterfaceInternal),
                "http://127.0.0.1:" + clientPort + "/SentinelClient/JournalInterface");
        }

        public Started Start(string exe, string args)
        {
            Started program = new Started(exe, args);
            started.Add(program);
            return program;
        }

        public static string Property(string key, object value) { return "<Property><Key>" + key + "</Key><Value>" + value + "</Value></Property>"; }

        /// <summary>Writes Client.properties holding the properties.</summary>
        public static void Settings(string properties)
        {
            File.WriteAllText(Path.Combine(Dir, "Client.properties"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><Properties>" + properties + "</Properties>");
        }

        /// <summary>Writes xml to the stand-in's input, which pushes it to the client (Client.reply, as the server calls it).</summary>
        public void Push(string xml) { Server.Process.StandardInput.WriteLine(xml); }

        /// <summary>The server's lines so far that contain text.</summary>
        public string[] Printed(string text) { return Server.Printed(text); }

        public int Count(string text) { return Server.Count(text); }

        public static void WaitFor(Func<bool> done, int seconds)
        {
            for (int i = 0; i < seconds * 10 && !done(); i++)
                Thread.Sleep(100);
            Assert.True(done());
        }

        /// <summary>Does act and waits up to 5 s for done, again until seconds have passed: Mono's windows drop a click now and then.</summary>
        public static void Until(Action act, Func<bool> done, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            do
            {
                act();
                for (DateTime tried = DateTime.Now.AddSeconds(5); DateTime.Now < tried; Thread.Sleep(200))
                    if (done()) return;
            } while (DateTime.Now < end);
            Assert.True(done());
        }

        /// <summary>Runs a program (xwininfo, xdotool) and returns what it printed, trimmed.</summary>
        public static string Run(string exe, string args)
        {
            Process p = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return text.Trim();
        }

        /// <summary>The names of the windows on the display (xwininfo).</summary>
        public static string Windows() { return Run("xwininfo", "-root -tree"); }

        public static bool Window(string title) { return Windows().Contains("\"" + title); }

        /// <summary>Clicks the newest window of that title at x, y inside it (none if it closed meanwhile).</summary>
        public static void Click(string title, int x, int y)
        {
            WaitFor(() => Window(title), 10);
            string id = Run("xdotool", "search --name \"^" + title + "$\"").Split('\n').FirstOrDefault(l => l.Length > 0);
            if (id != null) Run("xdotool", "mousemove --window " + id + " " + x + " " + y + " click 1");
            Thread.Sleep(300);
        }

        public void Dispose()
        {
            foreach (Started program in started)
                if (!program.Process.HasExited) program.Process.Kill();
            File.Delete(Path.Combine(Dir, "Client.properties"));
        }
    }
}
