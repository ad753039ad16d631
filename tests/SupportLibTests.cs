/*
 * Round-trip tests for the shared support library. Commands and records built by ComUtil are read
 * back by ComUtil, XmlUtil and DataRecords, and the file also checks zipping and encryption of
 * wire text, the priority JobQueue and how XmlRequestResponse matches replies to requests. It
 * closes with cpr decoding, file helpers and ThreadSafeBool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using dk.dalvilix.Cryptography;
using dk.dalvilix.Job;
using dk.dalvilix.Popup;
using dk.dalvilix.Util;
using dk.welvelio.SystemEx;
using Xunit;

namespace Sentinel.Tests
{
    public class SupportLibTests
    {
        [Fact]
        public void CommandsAndRecordsBuiltByComUtilAreReadBackByTheirReaders()
        {
            DateTime when = new DateTime(2024, 5, 17, 13, 45, 10);
            // The root element is named after the command, with one child per name holding its
            // value; the null value yields a field that NullableValue reads as null.
            XmlDocument cmd = ComUtil.makeSimpleCommand("getrecords", new[] { "tablename", "maxcount", "slettet", "fra", "tom" }, new object[] { "Diagnose", -1, true, when, null });
            XmlElement root = cmd.DocumentElement;
            Assert.Equal("getrecords", root.Name);
            Assert.Equal("Diagnose", ComUtil.Value(root, "tablename", ""));
            // The stored value wins over each default, so -1 beats 2; a missing element gives its
            // default, 7.
            Assert.Equal(-1, XmlUtil.Value(root, "maxcount", 2));
            Assert.True(ComUtil.Value(root, "slettet", false));
            Assert.Equal(when, ComUtil.NullableValue(root, "fra", DateTime.MinValue));
            Assert.Null(ComUtil.NullableValue(root, "tom", DateTime.MinValue));
            Assert.Equal(7, ComUtil.Value(root, "mangler", 7));

            // Insert/DataRecord holds the table name and one DataElement per field.
            XmlNode record = ComUtil.makeinsert("Diagnose", new[] { "Opdateret", "S_Id", "Cpr", "Slettet" }, new object[] { when, 7, "0102031234", false }, false).SelectSingleNode("Insert/DataRecord");
            Assert.Equal("Diagnose", XmlUtil.Value(record, "TableName"));
            Assert.Equal(7, ComUtil.FieldValue(record, "S_Id", -1));
            Assert.Equal("0102031234", ComUtil.FieldValue(record, "Cpr", ""));
            // Sets S_Id to 8, then moves it into WhereElements. FieldValue no longer finds it and
            // falls back to -1, while the WhereElements copy holds IntValue 8.
            ComUtil.setRecordValue((XmlElement)record, "S_Id", 8);
            ComUtil.MoveDataElementToWhereElements((XmlElement)record, "S_Id");
            Assert.Equal(-1, ComUtil.FieldValue(record, "S_Id", -1));
            Assert.Equal("8", record.SelectSingleNode("WhereElements/DataElement[FieldName='S_Id']/IntValue").InnerText);

            XmlDocument reply = ComUtil.makeSimpleCommand("getrecords");
            XmlElement recs = reply.DocumentElement.AddE("DataRecords");
            // The second record has only Cpr, to show what getData gives for fields a record
            // lacks.
            ComUtil.addRecord(recs, "Diagnose", new[] { "Opdateret", "_Operator", "Slettet" }, new object[] { when, 3, true });
            ComUtil.addRecord(recs, "Diagnose", new[] { "Cpr" }, new object[] { "x" });
            DataRecords list = DataRecords.Create(reply.DocumentElement.ChildNodes[0], null);
            Assert.Equal(2, list.Count);
            DataRecord first = list.First();
            Assert.Equal("2024-05-17 13:45:10", first.getData("Opdateret").getasstring("yyyy-MM-dd HH':'mm':'ss"));
            Assert.Equal(3, first.getData("_Operator").asint);
            Assert.True(first.getData("Slettet").asbool);
            DataRecord second = list.Last();
            Assert.Equal("x", second.getData("Cpr").asstring);
            // Missing fields read as empty text, 0 and false rather than throwing.
            Assert.Equal("", second.getData("Opdateret").getasstring("yyyy"));
            Assert.Equal(0, second.getData("_Operator").asint);
            Assert.False(second.getData("Slettet").asbool);
        }

        [Fact]
        public void ZippedAndEncryptedCommandsComeBackAndPlainXmlPassesAndAWrongSystemKeyIsRefused()
        {
            string xml = "<KeepAlive><ClientIdentifier>" + new string('x', 100) + "</ClientIdentifier></KeepAlive>";
            // The wire form is zipped Base64, then encrypted; the zipped form alone no longer
            // contains the plain text.
            string wire = CryptUtils.Encrypt(Zip.ToZippedBase64Command(xml, 10));
            Assert.DoesNotContain("KeepAlive", Zip.ToZippedBase64Command(xml, 10));
            Assert.Equal(xml, Zip.FromZippedBase64Command(CryptUtils.Decrypt(wire)));
            // Plain XML that was only encrypted also comes back unchanged through
            // FromZippedBase64Command.
            Assert.Equal(xml, Zip.FromZippedBase64Command(CryptUtils.Decrypt(CryptUtils.Encrypt(xml))));

            // A Base64 string of 256 bytes and a string that is not Base64 are both refused as
            // keys for Journal.
            Assert.False(CryptUtils.VerifySystemName("Journal", Convert.ToBase64String(new byte[256])));
            Assert.False(CryptUtils.VerifySystemName("Journal", "forkert nøgle"));
        }

        [Fact]
        public void JobQueueRunsQueuedHighPriorityFirstAndSignalsAllDoneWhenIdle()
        {
            JobQueue<int> q = new JobQueue<int>(1, true);
            ManualResetEvent gate = new ManualResetEvent(false);
            List<string> order = new List<string>();
            // The first job blocks on gate, so low and high queue behind it; once gate opens, the
            // priority 1 job runs before the priority 0 one.
            q.AsyncExec(() => gate.WaitOne());
            IAsyncRes<int> low = q.AsyncExec(() => { order.Add("low"); return 0; }, 0);
            IAsyncRes<int> high = q.AsyncExec(() => { order.Add("high"); return 1; }, 1);
            // AllDone stays unset while jobs are pending and is set once the queue is idle, within
            // 5 seconds here.
            Assert.False(q.AllDone.WaitOne(0));
            gate.Set();
            Assert.True(q.AllDone.WaitOne(5000));
            Assert.Equal(new[] { "high", "low" }, order);
            Assert.Equal(1, high.Result);
            // An exception thrown by a job comes back out of Result.
            Assert.Throws<InvalidOperationException>(() => q.AsyncExec<int>(() => { throw new InvalidOperationException(); }).Result);
            q.Dispose();
        }

        [Fact]
        public void RequestIsSettledByItsReplyAndCancelFailsTheOpenOnes()
        {
            List<XmlDocument> posted = new List<XmlDocument>();
            // The post delegate records each sent document and reports it as sent at once; replies
            // are then fed in by hand.
            XmlRequestResponse rr = new XmlRequestResponse(doc => { posted.Add(doc); return new ConstantAsyncRes<int>(0); });
            object admin = new object();
            // a and b belong to owner admin and other to this test; posted[0] to posted[2] are
            // their documents in that order.
            IAsyncRes<XmlDocument> a = rr.MakeRequest(ComUtil.makeSimpleCommand("getrecords"), admin);
            IAsyncRes<XmlDocument> b = rr.MakeRequest(ComUtil.makeSimpleCommand("query"), admin);
            IAsyncRes<XmlDocument> other = rr.MakeRequest(ComUtil.makeSimpleCommand("getprojects"), this);

            XmlDocument reply = ComUtil.makeSimpleCommand("query");
            // A reply is matched by the request id attribute copied from the sent document, here
            // posted[1], the query b. A document without one, like the keepalive, is not taken as
            // a reply.
            reply.DocumentElement.SetAttribute(XmlRequestResponse.RequestIdAttribute, posted[1].DocumentElement.GetAttribute(XmlRequestResponse.RequestIdAttribute));
            Assert.False(rr.HandleResponse(ComUtil.makeSimpleCommand("keepalive")));
            Assert.True(rr.HandleResponse(reply));
            Assert.Same(reply, b.Result);
            // Settling b leaves a open.
            Assert.False(a.AsyncWaitHandle.WaitOne(0));

            // Cancelling admin's requests fails a with the given exception and leaves other, owned
            // by this test, open.
            rr.CancelAllRequests(admin, new TimeoutException("lukket"));
            Assert.Equal("lukket", Assert.Throws<TimeoutException>(() => a.Result).Message);
            Assert.False(other.AsyncWaitHandle.WaitOne(0));

            // closed is posted[3]. Cancelling with a null exception leaves it unfinished, and a
            // later reply with its id is still recognised but neither finishes it nor runs its
            // callback.
            IAsyncRes<XmlDocument> closed = rr.MakeRequest(ComUtil.makeSimpleCommand("query"), admin);
            bool ran = false;
            closed.OnFinished((s, r, e) => ran = true);
            rr.CancelAllRequests(admin, null);
            XmlDocument late = ComUtil.makeSimpleCommand("query");
            late.DocumentElement.SetAttribute(XmlRequestResponse.RequestIdAttribute, posted[3].DocumentElement.GetAttribute(XmlRequestResponse.RequestIdAttribute));
            Assert.True(rr.HandleResponse(late));
            Assert.False(ran || closed.AsyncWaitHandle.WaitOne(0));
        }

        [Fact]
        public void CprGivesBirthDateAndSexAndLeavesThemForAnInvalidNumber()
        {
            string cpr = "010203-1234";
            DateTime birth = DateTime.MinValue;
            Cpr.Koen sex = Cpr.Koen.Ukendt;
            // Separators are removed in place. 010203-1234 gives 1 February 1903 under the cpr
            // century rule (seventh digit 1), and the even last digit gives Kvinde.
            Cpr.decodecpr(ref cpr, ref birth, ref sex, false);
            Assert.Equal("0102031234", cpr);
            Assert.Equal(new DateTime(1903, 2, 1), birth);
            Assert.Equal(Cpr.Koen.Kvinde, sex);

            // A space separator works too. Seventh digit 4 with year 20 puts the birth in 2020,
            // and the odd last digit 1 gives Mand.
            cpr = "311220 4001";
            Cpr.decodecpr(ref cpr, ref birth, ref sex, false);
            Assert.Equal(new DateTime(2020, 12, 31), birth);
            Assert.Equal(Cpr.Koen.Mand, sex);

            // 31 February is no date, so birth keeps its previous value.
            cpr = "310299-1235";
            Cpr.decodecpr(ref cpr, ref birth, ref sex, false);
            Assert.Equal(new DateTime(2020, 12, 31), birth);
        }

        [Fact]
        public void TryCopyFileSaysTrueAfterACopyAndFileBlockedSeesAFileHeldOpen()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string src = Path.Combine(dir, "a.dll");
            File.WriteAllText(src, "x");
            // One overload copies a named file between folders, the other copies from file path to
            // file path; both report true.
            Assert.True(FileUtil.TryCopyFile(dir, Directory.CreateDirectory(Path.Combine(dir, "b")).FullName, "a.dll"));
            Assert.True(FileUtil.TryCopyFile(src, Path.Combine(dir, "c.dll")));
            Assert.False(FileUtil.FileBlocked(dir, "a.dll"));
            // A stream opened with FileShare.None makes FileBlocked report true for as long as it
            // is held.
            using (new FileStream(src, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.True(FileUtil.FileBlocked(dir, "a.dll"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ThreadSafeBoolTrySetSaysWhetherItChangedTheValue()
        {
            ThreadSafeBool b = new ThreadSafeBool(false);
            // TrySet returns true only when it changes the value, so setting true twice gives
            // true, then false.
            Assert.True(b.TrySet(true));
            Assert.False(b.TrySet(true));
            Assert.True(b.Value);
            Assert.True(b.TrySet(false));
        }
    }
}
