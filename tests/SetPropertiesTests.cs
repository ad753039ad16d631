/*
 * Runs SetProperties.exe under mono in its srv and client modes and checks what lands in the
 * registry, reading it back through RegistryProperties. Every touched value is restored
 * afterwards. A third test passes an invalid mode and checks that the process prints an error and
 * keeps running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using dk.welvelio.Property;
using Microsoft.Win32;
using Xunit;

namespace Sentinel.Tests
{
    public class SetPropertiesTests
    {
        /// <summary>
        /// The Sentinel key and its Wow6432Node path, where 32-bit programs on 64-bit Windows see
        /// it; both are saved and restored.
        /// </summary>
        static readonly string[] KeyNames = { @"Software\Sentinel", @"software\wow6432node\sentinel" };

        // Starts SetProperties.exe the way the installer does: mono, MONO_IOMAP=all, mode and one list.
        static Process Start(string mode, string list)
        {
            // The command line is the quoted program path, then the mode, then the pipe-separated
            // list quoted as one argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SetProperties.exe") + "\" " + mode + " \"" + list + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        // Runs one mode, hands the key to the check through RegistryProperties, then puts back
        // whatever the written values held before, so the machine's settings stay as they were.
        static void RunAndRestore(RegistryKey hive, string[] names, string mode, string list, Action<RegistryProperties> check)
        {
            // old[i][j] holds the value of names[j] under KeyNames[i] before the run, or null when
            // the value is missing; key?. gives null for a missing key too.
            object[][] old = KeyNames.Select(k => { using (RegistryKey key = hive.OpenSubKey(k)) return names.Select(n => key?.GetValue(n)).ToArray(); }).ToArray();
            try
            {
                // The program must exit within 15 seconds.
                using (Process p = Start(mode, list))
                    Assert.True(p.WaitForExit(15000));
                check(new RegistryProperties(hive, @"Software\Sentinel"));
            }
            finally
            {
                // For each key and name, a value that was absent before is deleted again (false
                // means no error if it is not there), and any other is written back.
                for (int i = 0; i < KeyNames.Length; i++)
                    using (RegistryKey key = hive.CreateSubKey(KeyNames[i]))
                        for (int j = 0; j < names.Length; j++)
                            if (old[i][j] == null) key.DeleteValue(names[j], false); else key.SetValue(names[j], old[i][j]);
            }
        }

        [Fact]
        public void SrvModeWritesTheServerSettingsToHklmWithUserAndPasswordEncrypted()
        {
            string[] names = { "Ydernumre", "DatabaseServer", "DatabaseUser", "DatabasePassword", "DatabaseFilepath", "LocalServerPort" };
            string logdir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The list's first entry is the log folder, then ydernr, server, user, password,
            // database file and port.
            RunAndRestore(Registry.LocalMachine, names, "srv", logdir + "|12345|127.0.0.1|testbruger|testkode|/tmp/test.fdb|9151", props =>
            {
                // Get returns the plain values for all six names while the raw registry values for
                // user and password differ, so Get decrypts what the program stored encrypted.
                Assert.Equal(new object[] { "12345", "127.0.0.1", "testbruger", "testkode", "/tmp/test.fdb", "9151" }, names.Select(props.Get).ToArray());
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyNames[0]))
                {
                    Assert.NotEqual("testbruger", key.GetValue("DatabaseUser"));
                    Assert.NotEqual("testkode", key.GetValue("DatabasePassword"));
                }
                // The program creates the log folder, which the test removes once the registry is
                // restored.
                Assert.True(Directory.Exists(logdir));
            });
            Directory.Delete(logdir);
        }

        [Fact]
        public void ClientModeWritesTheClientSettingsToHkcuAndMakesItTheDefaultStore()
        {
            string[] names = { "LocalServerHost", "LocalServerPort", "ClientPort", "ClientIdentifier", "UseLocalUserProps" };
            // UseLocalUserProps written as 1 is what the test name means by making HKCU the
            // default store.
            RunAndRestore(Registry.CurrentUser, names, "client", Path.GetTempPath() + "|127.0.0.1|9151|9150|Test_SessionId", props =>
                Assert.Equal(new object[] { "127.0.0.1", "9151", "9150", "Test_SessionId", "1" }, names.Select(props.Get).ToArray()));
        }

        [Fact]
        public void AWrongModePrintsItsErrorAndWaitsBeforeEnding()
        {
            // "server" is not one of the modes the program accepts.
            using (Process p = Start("server", "/tmp|1|2|3|4|5"))
            {
                string printed = "";
                // Output arrives on another thread, so appends to printed take a lock on p.
                p.OutputDataReceived += (s, e) => { lock (p) printed += e.Data; };
                p.BeginOutputReadLine();
                DateTime until = DateTime.Now.AddSeconds(10);
                // Polls every 100 ms, for up to 10 seconds, for the error text.
                while (!printed.Contains("er ikke korrekt") && DateTime.Now < until)
                    System.Threading.Thread.Sleep(100);
                // Read before Kill: the process must still be running after printing its error.
                bool waiting = !p.HasExited;
                p.Kill();
                Assert.Contains("argument server til SetProperties er ikke korrekt", printed);
                Assert.True(waiting);
            }
        }
    }
}
