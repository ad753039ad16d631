using System;
using System.IO;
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
            Props.GetProps().Add("DatabasePassword", "hemmeligt", true);
            Props.Flush();

            string stored = File.ReadAllText(file);
            Assert.DoesNotContain("hemmeligt", stored);
            FileProperties again = new FileProperties(file);
            Assert.Equal("127.0.0.1", again.Get("LocalServerHost"));
            Assert.Equal("hemmeligt", again.Get("DatabasePassword"));
        }

        [Fact]
        public void LogsDropAMessageUnderTheMinimumSeverityAndKeepOneAtIt()
        {
            ListLog log = new ListLog();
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
            IAsyncRes<int> ok = gui.AsyncNestedExec(() => (IAsyncRes<int>)Task.Run(() => new AsyncRes<int>().SetSuccess(42)).Result);
            Assert.Equal(42, ok.Result);

            AsyncRes<int> inner = new AsyncRes<int>();
            IAsyncRes<int> failed = gui.AsyncNestedExec<int>(() => inner);
            Task.Run(() => inner.SetFailure(new InvalidOperationException("inner")));
            Assert.Equal("inner", Assert.Throws<InvalidOperationException>(() => failed.Result).Message);
            Assert.Throws<NotExecuted>(() => NoExecuter.FailExecuter.AsyncNestedExec<int>(() => inner).Result);
        }
    }
}
