/*
 * Checks a server for a newer client version, downloads its zip in base64 packets, and signals
 * that an install can proceed, reporting each outcome back as a status command. UpdateSentinel
 * drives the flow: it asks getNewSentinelVersionNumber for a version, passes it to
 * downloadNewSentinel, and on success calls testIfOkToSignalAndSetSignal. That check creates the
 * signal file only when no executables or DLLs are locked. Otherwise it shows a popup and starts a
 * 60-second timer, and either one repeats the check. The version is shared through the newVersion
 * field, so UpdateSentinel must set it before any check runs.
 */
using dk.welvelio.Log;
using dk.welvelio.Property;
using dk.dalvilix.Status;
using dk.dalvilix.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;

namespace Sentinel
{
    /// <summary>
    /// Holds the download and signalling state for one client; all server traffic goes through the
    /// parent Client.
    /// </summary>
    internal class Update
    {
        /// <summary>
        /// Suffix added to the trimmed zip directory name, so the temporary folder is a sibling of
        /// that directory, not a child of it.
        /// </summary>
        private const String DIR_TEMP = "_tmp";

        /// <summary>
        /// Empty file created in the zip directory to mark that an install may start.
        /// </summary>
        private const String SIGNAL_FILE = "new.txt";

        /// <summary>
        /// Directory from properties with trailing slashes, backslashes and spaces removed.
        /// </summary>
        private String newZipDirname;
        private String tempDownloadDirname;
        /// <summary>
        /// Version text returned by the server; it is read later by the timer and popup rechecks.
        /// </summary>
        private String newVersion;
        private Client parent;
        private System.Timers.Timer autoUpdateTimer;
        private string clientName = "";

        /// <summary>
        /// Only sets up the timer and reads settings; it neither starts the timer nor contacts the
        /// server.
        /// </summary>
        public Update(Client parent)
        {
            this.parent = parent;

            this.autoUpdateTimer = new System.Timers.Timer();
            this.autoUpdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimedEvent);
            // The interval is 60000 ms, so while files stay locked the check repeats once a
            // minute.
            this.autoUpdateTimer.Interval = 60000;

            try
            {
                this.clientName = Props.GetStr("ClientIdentifier", "MachineName");
                // The default value "MachineName" serves as a marker meaning that the real machine
                // name should be used.
                if (this.clientName == "MachineName")
                    this.clientName = System.Environment.MachineName;
            }
            catch (Exception e)
            {
                Logs.doTryLog("Update - can not find clientname: " + e.ToString(), LogSeverity.Warning);
                // A fallback name, so status comments still carry some identifier.
                this.clientName = "Ukendt navn";
            }
            
            try
            {
                this.newZipDirname = Props.GetStr(Constants.UpdClientNewZipDirPropName, Constants.defaultUpdClientNewZipDir);
                this.newZipDirname = this.newZipDirname.TrimEnd(new Char[] { '/', '\\', ' ' });
                this.tempDownloadDirname = this.newZipDirname + Update.DIR_TEMP;
                Logs.doTryLog("Client.Update: newZipDirname = '" + this.newZipDirname + "'", LogSeverity.Information);
                Logs.doTryLog("Client.Update: tempDownloadDirname = '" + this.tempDownloadDirname + "'", LogSeverity.Information);
            }
            catch (Exception e)
            {
                Logs.doTryLog("Update constructor " + this.clientName + ": " + e.ToString(), LogSeverity.Error);
            }
        }

        /// <summary>
        /// Decides whether the downloaded version may be installed now; it is run by
        /// UpdateSentinel, by the timer and by a click on the popup.
        /// </summary>
        private void testIfOkToSignalAndSetSignal()
        {
            // Stopping first means a timed run does not fire again while this check is still
            // working; the timer is restarted only if files are still locked.
            this.autoUpdateTimer.Stop();

            // Error 8 covers a check reached before UpdateSentinel has stored a version.
            if (this.newVersion == null || this.newVersion.Length == 0)
            {
                Logs.doTryLog("testIfOkToSignalAndSetSignal: newVersion is not set", LogSeverity.Error);
                this.giveStatus(this.newVersion, "Client download", false, 8, this.clientName + ": newVersion is not set");
                return;
            }
  
            string clientDirname = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            Logs.doTryLog("testIfOkToSignalAndSetSignal: clientDirname = '" + clientDirname, LogSeverity.Information);

            string newZipFilename  = "client_" + this.newVersion + ".zip";
            // Removing the extension from the combined path gives the directory
            // newZipDirname\client_<version>.
            string unzipDir = Path.ChangeExtension(Path.Combine(this.newZipDirname, Path.GetFileName(newZipFilename)), null);
            Logs.doTryLog("testIfOkToSignalAndSetSignal: unzipDir = '" + unzipDir, LogSeverity.Information);

            // Names passed to FileUtil so that these files are left out of the lock test.
            List<String> excludeFilenames = new List<String>(new String[] { "client", "updateclientservice" });

            bool noProblems = true;

            try
            {
               // A null result from FileUtil counts as not locked, and the client directory is
               // tested only when the unzip directory passed.
               noProblems = ! (FileUtil.TryHasLockedExeAndDlls(unzipDir, excludeFilenames) ?? false);
               if (noProblems)
                   noProblems = !(FileUtil.TryHasLockedExeAndDlls(clientDirname, excludeFilenames) ?? false);
            }
            catch (Exception e)
            {
                Logs.doTryLog("testIfOkToSignalAndSetSignal: " + e.ToString(), LogSeverity.Error);
                this.giveStatus(this.newVersion, "Client download", false, 7, this.clientName + ": " + e.Message);
            }

            Logs.doTryLog("testIfOkToSignalAndSetSignal: noProblems = " + noProblems.ToString(), LogSeverity.Information);

            if (noProblems)
            {
                // The using block disposes the stream at once, leaving an empty file whose
                // presence alone is the signal.
                using (FileStream fs = File.Create(Path.Combine(this.newZipDirname, Update.SIGNAL_FILE))) ;
            }
            else
            {
                // The -1 argument and the doRecheck handler make a click on the popup run the
                // check again.
                this.parent.ShowError("Auto-opdatering af Sentinel",
                                      "Luk venligst lægesystemet og KLIK derefter på denne besked. Vent på at Sentinel melder \"Sentinel klienten er startet\", inden lægesystemet startes igen.....",                                      
                                      -1,
                                      new EventHandler(this.doRecheck));

                // Restarting the timer keeps the check retrying every minute even if the popup is
                // never clicked.
                this.autoUpdateTimer.Start();
            }
        }

        /// <summary>
        /// With no SynchronizingObject set, System.Timers.Timer raises this on a thread-pool
        /// thread.
        /// </summary>
        private void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            this.testIfOkToSignalAndSetSignal();
        }

        /// <summary>
        /// Hides the popup before rechecking, so a check that still fails shows a fresh message.
        /// </summary>
        private void doRecheck(Object sender, EventArgs e)
        {
            StatusPopup.HideStatus();
            this.testIfOkToSignalAndSetSignal();
        }

        /// <summary>
        /// Sends the report as a posted command and does not read any reply; errornum 1–8 mark
        /// failure points and -1 marks success.
        /// </summary>
        private void giveStatus(string version, String eventDesc, bool success, int errornum, string comment)
        {
            XmlDocument doc = ComUtil.makeSimpleCommand("giveStatus",
                                new string[] { "version", "event", "success", "comment", "errornum" },
                                new Object[] { version, eventDesc, success, comment, errornum});
            
            this.parent.rlsipostCommand<Object>(doc.OuterXml);
        }

        /// <summary>
        /// Sends the running three-part assembly version and the OS version string, and returns an
        /// empty string unless the reply's value is 0.
        /// </summary>
        private String getNewSentinelVersionNumber()
        {
            Version assemblyVersion3 = DivUtil.getAssembly3Version();
            String clientOSVersion   = System.Environment.OSVersion.VersionString;

            XmlDocument doc = ComUtil.makeSimpleCommand("getNewSentinelVersionNumber",
                                new string[] { "clientVersion", "clientOS" },
                                new Object[] { assemblyVersion3.ToString(), clientOSVersion });

            XmlDocument resDoc = this.parent.rlsiSendCommandXml(doc.OuterXml);

            // If the reply has no "value" element, it defaults to 2, so the result is treated as a
            // failure.
            int res = XmlUtil.Value(resDoc.DocumentElement, "value", 2);

            string txt = "";

            if (res == 0)
            {
                txt = XmlUtil.Value(resDoc.DocumentElement, "version", "");
            }

            return txt;
        }


        /**
         *  downloadNewSentinel
         *
         *  Downloader zip-filen med versionsnummeret newVersion i pakker.
         *  Benytter getClientPacket kommandoen og placerer
         *  filen i tempDownloadDirname directory.
         */
        private bool downloadNewSentinel(string newVersion)
        {
            Logs.doTryLog("downloadNewSentinel: " + newVersion, LogSeverity.Information);
            BinaryWriter wr = null;

            // Packet size, number of attempts per packet and wait between attempts in milliseconds
            // all come from properties.
            int bufsize               = Props.GetInt(Constants.UpdClientBufSizePropName, Constants.defaultUpdClientBufSize);
            int retryCommunicate      = Props.GetInt(Constants.UpdClientRetryCommunicatePropName, Constants.defaultUpdClientRetryCommunicate);
            int retryWaitCommunicate  = Props.GetInt(Constants.UpdClientRetryWaitCommunicatePropName, Constants.defaultUpdClientRetryWaitCommunicate);
            string newZipFilename     = tempDownloadDirname + "\\Client_" + newVersion + ".zip";

            // The version becomes part of a file name, so characters that are invalid in a file
            // name stop the download with error 2.
            if (newVersion.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                Logs.doTryLog("downloadNewSentinel: invalid version '" + newVersion + "'", LogSeverity.Error);
                this.giveStatus(newVersion, "Client download", false, 2, this.clientName + ": Can not write the new sentinel");
                return false;
            }

            try
            {
                byte[] buf;
                int from = 0;

                // Clears leftovers from earlier downloads; if deletion fails, the run continues
                // and tries to write into the existing folder.
                if (Directory.Exists(this.tempDownloadDirname))
                {
                    try
                    {
                        Directory.Delete(this.tempDownloadDirname, true);
                    }
                    catch (Exception e)
                    {
                        Logs.doTryLog(e.Message, LogSeverity.Warning);
                    }
                }

                if ( ! Directory.Exists(this.tempDownloadDirname))
                {
                    try
                    {
                        Directory.CreateDirectory(this.tempDownloadDirname);
                    }
                    catch (Exception e)
                    {
                        Logs.doTryLog(e.Message, LogSeverity.Error);
                        this.giveStatus(newVersion, "Client download", false, 1, this.clientName + ": Can not create directory " + this.tempDownloadDirname);
                        return false;
                    }
                }

                wr = new BinaryWriter(File.Create(newZipFilename));

                if (wr == null)
                {
                    Logs.doTryLog("downloadNewSentinel: unexpected fout == null", LogSeverity.Error);
                    this.giveStatus(newVersion, "Client download", false, 2, this.clientName + ": Can not write the new sentinel");
                    return false;
                }

                // Requests packets at offset from until the server returns an empty one, which
                // marks the end of the file.
                do
                {
                    // The inner do-while always makes at least one attempt, even when
                    // retryCommunicate is 0 or less.
                    int k = 0;
                    do
                    {
                        try
                        {
                            k++;

                            XmlDocument doc = ComUtil.makeSimpleCommand("getClientPacket",
                                new string[] { "clientVersion", "from", "maxLen" },
                                new object[] { newVersion, from, bufsize });

                            XmlDocument resDoc = parent.rlsiSendCommandXml(doc.OuterXml);

                            int res = XmlUtil.Value(resDoc.DocumentElement, "value", 2);

                            string txt = "";

                            if (res == 0)
                            {
                                txt = XmlUtil.Value(resDoc.DocumentElement, "packet", "");
                            }

                            // A nonzero value, a thrown exception or a decode failure all leave
                            // buf null, which counts as a failed attempt.
                            buf = res == 0 ? Convert.FromBase64String(txt) : null;
                        }
                        catch (Exception)
                        {
                            buf = null;
                        }

                        // Waits only between attempts, not after the last one.
                        if (buf == null && k < retryCommunicate)
                            Thread.Sleep(retryWaitCommunicate);
                    }
                    while (buf == null && k < retryCommunicate);

                    // A packet still null after all attempts aborts the download with error 3 and
                    // leaves the partial file in the temporary folder.
                    if (buf == null)
                    {
                        Logs.doTryLog("downloadNewSentinel: Can not read new Sentinel. from = " + from + ", bufsize = " + bufsize + ", k = " + k, LogSeverity.Error);
                        this.giveStatus(newVersion, "Client download", false, 3, this.clientName + ": Can not read new Sentinel");
                        wr.Close();
                        return false;
                    }

                    if (1 < k)
                    {
                        Logs.doTryLog("downloadNewSentinel: Read succeeded of packet: from = " + from + ", bufsize = " + bufsize + ", k = " + k, LogSeverity.Information);
                    }

                    if (buf != null && buf.Length > 0)
                    {
                        // The offset advances by the bytes actually received. Example: with
                        // bufsize 65536 and a 150000-byte file, from goes 0, 65536, 131072,
                        // 150000, and the next packet is empty.
                        from += buf.Length;

                        if (wr != null)
                            wr.Write(buf);
                        else
                            Logs.doTryLog("downloadNewSentinel: unexpected fout == null", LogSeverity.Error);
                    }
                }
                while (buf != null && buf.Length > 0);

                wr.Close();
                wr = null;
            }
            catch (Exception e)
            {
                Logs.doTryLog("downloadNewSentinel error: " + e.Message, LogSeverity.Error);
                this.giveStatus(newVersion, "Client download", false, 4, this.clientName + ": " + e.Message);

                if (wr != null) 
                    wr.Close();

                return false;
            }

            Logs.doTryLog("downloadNewSentinel ended Ok.", LogSeverity.Information);

            return true;
        }


        /// <summary>
        /// Public entry point: it reports a stored install error, then, if auto-update is enabled,
        /// downloads and signals.
        /// </summary>
        public void UpdateSentinel()
        {

            bool success = true;

            string ver = "?";

           int errornum = Props.GetInt(Constants.UpdClientErrornumPropName, Constants.defaultUpdClientErrornum);

           // Any install error saved in properties is reported first, even when auto-update is
           // off.
           if (0 < errornum)
           {
               String errormsg = Props.GetStr(Constants.UpdClientErrormsgPropName, "");

               giveStatus("?.?.?", "Client install", false, errornum, errormsg);

               // Removing both properties means each stored error is reported only once.
               Props.Remove(Constants.UpdClientErrornumPropName);
               Props.Remove(Constants.UpdClientErrormsgPropName);
           }

           if (Props.GetInt(Constants.UpdClientAutoUpdatePropName, Constants.defaultUpdClientAutoUpdate) == 0)
           {
               return;
           }

            try
            {

                ver = this.getNewSentinelVersionNumber();
                // Stored before downloading, so later timer or popup rechecks know which version
                // to test.
                this.newVersion = ver;

                if (ver != null && ver.Length > 0)
                {
                    Logs.doTryLog("Downloader klient version = '" + ver + "'", LogSeverity.Information);
                    success = this.downloadNewSentinel(ver);

                    if (success)
                        this.testIfOkToSignalAndSetSignal();
                }
                else
                {
                    // An empty version means no update is offered; no status is sent for it.
                    success = false;
                }
            }
            catch (Exception e)
            {
                success = false;
                Logs.doTryLog("updateSentinel - Unexpected: " + e?.ToString(), LogSeverity.Error);
                this.giveStatus(ver, "Client download", false, 5, this.clientName + ": " + e.Message);
            }

            if (success)
            {
                Logs.doTryLog("updateSentinel successfull download, ver = " + ver, LogSeverity.Information);
                // Reports download success with -1, even if locked files delayed the signal file.
                this.giveStatus(ver, "Client download", true, -1, "Ok (" + this.clientName + ")");
            }
        }
    }
}
