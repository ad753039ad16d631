/*
 * Tests the dk core libraries inside the test process: the file-backed settings stores (writing,
 * encrypted values, damaged files, removal), registry clearing, the log filter and concurrent
 * logging, and the GUI executer's nested jobs. Props' current store and the minimum log severity
 * are process-wide, so the assembly attribute below runs the tests one at a time, and the severity
 * test sets the level to "Informational" when it ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using dk.dalvilix.GUI;
using dk.dalvilix.Job;
using dk.welvelio.Log;
using dk.welvelio.Property;
using Xunit;

// Settings stores are process-wide and libgdiplus crashes when forms are built on two threads at once: no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sentinel.Tests
{
    public class DkCoreTests
    {
        /// <summary>
        /// Collects every message that reaches doLog, so a test can see which messages passed the
        /// severity filter.
        /// </summary>
        class ListLog : Log
        {
            public readonly System.Collections.Generic.List<string> Lines = new System.Collections.Generic.List<string>();
            protected override void doLog(string logMessage, LogSeverity severity) { Lines.Add(logMessage); }
        }

        [Fact]
        public void PropsWrittenToAFileAreReadBackByANewStoreAndEncryptedOnesComeBackPlain()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".properties");
            Props.SetProps(new FileProperties(file));
            Props.Add("LocalServerHost", "127.0.0.1");
            Props.Add("ClientPort", 5000);
            // The third argument marks the value for encryption; Get still returns it in plain
            // text, and a store on a different file does not see it.
            Props.GetProps().Add("DatabasePassword", "hemmeligt", true);
            Assert.Equal("hemmeligt", Props.Get("DatabasePassword"));
            Assert.Null(new FileProperties(file + ".other").Get("DatabasePassword"));
            Props.Flush();

            string stored = File.ReadAllText(file);
            Assert.DoesNotContain("hemmeligt", stored);
            FileProperties again = new FileProperties(file);
            Assert.Equal("127.0.0.1", again.Get("LocalServerHost"));
            Assert.Equal("hemmeligt", again.Get("DatabasePassword"));
            Assert.Equal("5000", again.Get("ClientPort"));
        }

        [Fact]
        public void AFlushKeepsTheEntriesOfADamagedSettingsFileAndARemovalHidesTheStoredValue()
        {
            string malformed = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".properties"), unparsable = malformed + ".cut";
            string kept = "<Property><Key>Kept</Key><Value>1</Value></Property>";
            // The malformed file has a Property with no Value between Gone and Kept, and the
            // unparsable one stops after Kept with no closing tag; in both, Kept must survive a
            // flush and the removed Gone must not be written back.
            File.WriteAllText(malformed, "<Properties><Property><Key>Gone</Key><Value>2</Value></Property><Property><Key>Broken</Key></Property>" + kept + "</Properties>");
            File.WriteAllText(unparsable, "<Properties>" + kept);
            foreach (string file in new[] { malformed, unparsable })
            {
                FileProperties props = new FileProperties(file);
                props.Remove("Gone");
                Assert.Null(props.Get("Gone"));
                props.Flush();
                string stored = File.ReadAllText(file);
                Assert.Contains("<Key>Kept</Key>", stored);
                Assert.DoesNotContain("<Key>Gone</Key>", stored);
            }
        }

        [Fact]
        public void RegistryClearAlsoClearsTheMirroredCopy()
        {
            RegistryProperties reg = new RegistryProperties(Microsoft.Win32.Registry.CurrentUser, @"Software\SentinelDkCoreTests");
            reg.Add("Cleared", "1");
            reg.Clear();
            Assert.Null(reg.Get("Cleared"));
        }

        [Fact]
        public void ConcurrentMessagesWithNoLogRegisteredAllReachTheDefaultLog()
        {
            // All 200 calls, made from parallel threads with no log registered, must return true.
            Assert.Equal(200, Enumerable.Range(0, 200).AsParallel().Count(i => Logs.doTryLog("parallel " + i, LogSeverity.Important)));
        }

        [Fact]
        public void LogsDropAMessageUnderTheMinimumSeverityAndKeepOneAtIt()
        {
            ListLog log = new ListLog();
            // The expected list shows that the default minimum lies above Information and at or
            // below Notice.
            Logs.SetMinSeverity(Constants.DefaultMinLogSeverity);
            log.log("under", LogSeverity.Information);
            log.log("at", LogSeverity.Notice);
            log.log("over", LogSeverity.Error);
            Logs.SetMinSeverity("Informational");
            Assert.Equal(new[] { "at", "over" }, log.Lines);
        }

        [Fact]
        public void NestedJobOnTheGuiExecuterDeliversItsInnerResultAndErrors()
        {
            GuiExecuter gui = new GuiExecuter(null, "test");
            // The outer job returns an IAsyncRes that has already succeeded on another thread, and
            // the nested result must be that inner 42.
            IAsyncRes<int> ok = gui.AsyncNestedExec(() => (IAsyncRes<int>)Task.Run(() => new AsyncRes<int>().SetSuccess(42)).Result);
            Assert.Equal(42, ok.Result);

            AsyncRes<int> inner = new AsyncRes<int>();
            IAsyncRes<int> failed = gui.AsyncNestedExec<int>(() => inner);
            // The failure is set from another thread, possibly after AsyncNestedExec returned, and
            // Result must throw the inner exception with its type and message.
            Task.Run(() => inner.SetFailure(new InvalidOperationException("inner")));
            Assert.Equal("inner", Assert.Throws<InvalidOperationException>(() => failed.Result).Message);
            Assert.Throws<NotExecuted>(() => NoExecuter.FailExecuter.AsyncNestedExec<int>(() => inner).Result);
        }
    }
}
