/*
 * Runs the update service in process against a settings file next to its assembly and checks how
 * it handles a signalled client zip. Each run drops zips into the folder's _tmp twin and writes
 * new.txt as the signal. The tests then watch for the unpacked setup to run, or for an error
 * status stored in the settings. Run starts the service, waits for it to create _tmp, and stops it
 * in a finally block.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Threading;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using UpdateClientService;
using Xunit;

namespace Sentinel.Tests
{
    public class UpdateServiceTests : IDisposable
    {
        /// <summary>
        /// Exposes the protected start and stop hooks, so the service runs without a service host.
        /// </summary>
        class Service : ClientService
        {
            public void Up() { OnStart(null); }
            public void Down() { OnStop(); }
        }

        static readonly string serviceDir = Path.GetDirectoryName(typeof(ClientService).Assembly.Location);
        static readonly string settings = Path.Combine(serviceDir, "Client.properties");

        /// Starts the service with UpdateNewZipDir in a new folder, drops the zips into its _tmp and new.txt into it,
        /// and waits until done(dir) holds.
        static string Run(string[] zips, Func<string, bool> done)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "clients");
            // The settings file is overwritten for each run with only UpdateNewZipDir; Dispose
            // deletes it after each test.
            File.WriteAllText(settings, "<Properties><Property><Key>UpdateNewZipDir</Key><Value>" + dir + "</Value></Property></Properties>");
            Service service = new Service();
            service.Up();
            try
            {
                // Waits up to about 10 seconds for the service to create the _tmp folder before
                // anything is put there.
                for (int i = 0; i < 100 && !Directory.Exists(dir + "_tmp"); i++)
                    Thread.Sleep(100);
                string src = Path.Combine(dir + "_tmp", "setup");
                Directory.CreateDirectory(src);
                // Builds a Setup.exe that writes its first argument to arg.txt in its own folder,
                // so the test can see where it ran and what it was given.
                CompilerResults exe = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                    new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(src, "Setup.exe") },
                    "class Setup { static void Main(string[] a) { System.IO.File.WriteAllText(System.AppDomain.CurrentDomain.BaseDirectory + \"arg.txt\", a[0]); } }");
                Assert.Empty(exe.Errors);
                // Each zip holds only Setup.exe from the same source folder.
                foreach (string zip in zips)
                    new FastZip().CreateZip(Path.Combine(dir + "_tmp", zip), src, false, "Setup.exe");
                // new.txt is written last, after every zip is in place.
                File.WriteAllText(Path.Combine(dir, "new.txt"), "");
                // Polls for up to about 30 seconds; a timeout is not asserted here, so the
                // caller's checks decide.
                for (int i = 0; i < 300 && !done(dir); i++)
                    Thread.Sleep(100);
                return dir;
            }
            finally
            {
                service.Down();
            }
        }

        public void Dispose() { File.Delete(settings); }

        static string Stored(string key)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(settings);
            // Returns null when the key is absent.
            return doc.SelectSingleNode("/Properties/Property[Key='" + key + "']/Value")?.InnerText;
        }

        [Fact]
        public void SignalledZipIsMovedUnzippedAndItsSetupStartedWithTheServiceFolder()
        {
            // Done once the unpacked setup has written arg.txt in a folder named after the zip
            // without its extension.
            string dir = Run(new[] { "Client_1.2.3.zip" }, d => File.Exists(Path.Combine(d, "Client_1.2.3", "arg.txt")));

            // The setup got the service's folder as its argument. The zip was moved from _tmp into
            // the folder, new.txt was consumed, and no error was stored.
            Assert.Equal(serviceDir, File.ReadAllText(Path.Combine(dir, "Client_1.2.3", "arg.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "Client_1.2.3.zip")));
            Assert.False(File.Exists(Path.Combine(dir + "_tmp", "Client_1.2.3.zip")));
            Assert.False(File.Exists(Path.Combine(dir, "new.txt")));
            Assert.Null(Stored("UpdateClientErrornum"));

            // Stopped, the service handles no more signals.
            File.WriteAllText(Path.Combine(dir, "new.txt"), "");
            // A new signal written after Down is still there 6.5 seconds later.
            Thread.Sleep(6500);
            Assert.True(File.Exists(Path.Combine(dir, "new.txt")));
        }

        [Fact]
        public void TwoCandidateZipsAreRejectedWithStatus21()
        {
            // Two zips in _tmp count as two candidates; the service stores status 21 with a
            // message and unpacks neither.
            string dir = Run(new[] { "Client_1.2.3.zip", "Client_1.3.zip" }, d => Stored("UpdateClientErrornum") != null);
            Thread.Sleep(1000);    // a later status would overwrite it

            Assert.Equal("21", Stored("UpdateClientErrornum"));
            Assert.StartsWith("2 files found in ", Stored("UpdateClientErrormsg"));
            Assert.False(Directory.Exists(Path.Combine(dir, "Client_1.2.3")));
        }
    }
}
