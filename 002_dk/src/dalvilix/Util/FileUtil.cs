/*
 * Finds which processes hold files open through a Windows Restart Manager session, and offers
 * copy, delete, attribute and backup helpers for files and folders. The lock checks all funnel
 * through GetLockingProcesses, which lists a folder's files, filters them, asks WhoIsLocking who
 * holds them and then filters those processes. FileLocked and HasLockedExeAndDlls wrap that path,
 * and their Try forms turn any exception into null. The copy and delete helpers report failure as
 * false instead of throwing. BackupDir rotates two sibling backup folders using
 * MakeWritableDirectory and CopyDir, and RollbackDir copies the newest backup back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using System.Runtime.InteropServices.ComTypes;
using dk.welvelio.Log;

namespace dk.dalvilix.Util
{
    public static class FileUtil
    {
        /// <summary>
        /// Passed as the starting value of the reboot-reasons argument to RmGetList.
        /// </summary>
        private const int RmRebootReasonNone = 0;
        private const int CCH_RM_MAX_APP_NAME = 255;
        private const int CCH_RM_MAX_SVC_NAME = 63;

        private enum RM_APP_TYPE
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }

        /// <summary>
        /// Unicode layout with fixed inline string buffers gives every array element the same size,
        /// so the native RmGetList can fill a preallocated array of these in place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string strAppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string strServiceShortName;

            public RM_APP_TYPE ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;

            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        /// <summary>
        /// Identifies a process by id and start time; only dwProcessId is read in this class.
        /// </summary>
        private struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }


        /// <summary>
        /// Registers file paths with the session; the application and service arguments are always
        /// passed here as 0 and null.
        /// </summary>
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        static extern int RmRegisterResources(uint pSessionHandle,
                                              UInt32 nFiles,
                                              string[] rgsFilenames,
                                              UInt32 nApplications,
                                              [In] RM_UNIQUE_PROCESS[] rgApplications,
                                              UInt32 nServices,
                                              string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll")]
        static extern int RmGetList(uint dwSessionHandle,
                                    out uint pnProcInfoNeeded,
                                    ref uint pnProcInfo,
                                    [In, Out] RM_PROCESS_INFO[] rgAffectedApps,
                                    ref uint lpdwRebootReasons);

        /// <summary>
        /// Returns the processes that the Restart Manager reports for the given paths, using a
        /// two-pass RmGetList: first to learn the count, then to fill an array of that size.
        /// </summary>
        public static List<Process> WhoIsLocking(params string[] resources)
        {
            uint handle;
            string key = Guid.NewGuid().ToString();
            List<Process> processes = new List<Process>();

            // Null or empty input returns an empty list without opening a session.
            if (resources == null || !resources.Any())
                return processes;

            // A failed start throws before the try block, so RmEndSession is not called for a
            // session that never opened.
            int res = RmStartSession(out handle, 0, key);
            if (res != 0)
                throw new Exception("Could not begin restart session.  Unable to determine file locker.");

            try
            {
                uint pnProcInfoNeeded = 0,
                     pnProcInfo = 0,
                     lpdwRebootReasons = RmRebootReasonNone;

                // All paths are registered in one call, so one list covers holders of any of them.
                res = RmRegisterResources(handle, (uint)resources.Length, resources, 0, null, 0, null);

                if (res != 0)
                    throw new Exception("Could not register resource.");

                //Note: there's a race condition here -- the first call to RmGetList() returns
                //      the total number of process. However, when we call RmGetList() again to get
                //      the actual processes this number may have increased.
                res = RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, null, ref lpdwRebootReasons);

                // The first call passes no buffer. A result of 234 is handled as "an array of
                // pnProcInfoNeeded entries is needed", a result of 0 means no holders and leaves
                // the list empty, and anything else throws.
                if (res == 234)
                {
                    // We need to do this because the first time we call RmGetList() pnProcInfo is always
                    //  zero. The MSDN docs on this function seem to indicate that this is the
                    //  behavior if you pass null as the second parameter.
                    RM_PROCESS_INFO[] processInfo = new RM_PROCESS_INFO[pnProcInfoNeeded];
                    pnProcInfo = pnProcInfoNeeded;

                    // Get the list
                    res = RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, processInfo, ref lpdwRebootReasons);
                    if (res == 0)
                    {
                        // After the second call pnProcInfo holds the number of entries actually
                        // written, so the loop uses it rather than the array length.
                        processes = new List<Process>((int)pnProcInfo);

                        for (int i = 0; i < pnProcInfo; i++)
                        {
                            try
                            {
                                // GetProcessById throws ArgumentException for a process that has
                                // already exited; such entries are skipped, so the list can be
                                // shorter than pnProcInfo.
                                processes.Add(Process.GetProcessById(processInfo[i].Process.dwProcessId));
                            }
                            catch (ArgumentException) { }
                        }
                    }
                    else
                        throw new Exception("Could not list processes locking resource.");
                }
                else if (res != 0) {
                    throw new Exception("Could not list processes locking resource. Failed to get size of result.");
                }
            }
            finally
            {
                // Runs on every path after a successful start, including the throws above.
                RmEndSession(handle);
            }

            return processes;
        }

        /// <summary>
        /// ignoreProcessNames must not be null, because the filter calls Contains on it directly.
        /// Process.ProcessName has no extension, so an ignored name is "app", not "app.exe".
        /// </summary>
        static bool HasLockedExeAndDlls(string dirpath, HashSet<string> ignoreProcessNames)
        {
            var fileexttocheck = new[] { ".exe", ".dll" }.ToHashSet(StringComparer.OrdinalIgnoreCase);

            Func<FileInfo, bool> checkfileforlock = (FileInfo fi) => fileexttocheck.Contains(fi.Extension);
            Func<Process, bool> checkprocess = (Process p) => !ignoreProcessNames.Contains(p.ProcessName);

            // No search pattern is given, so every file in the folder is listed and then kept only
            // when its extension is .exe or .dll, compared case-insensitively.
            var lockers = GetLockingProcesses(dirpath, checkfileforlock, checkprocess: checkprocess);

            return lockers.Any();
        }

        /// <summary>
        /// True when any process not on the ignore list holds the named file in dirpath; a missing
        /// folder or file gives false.
        /// </summary>
        public static bool FileLocked(string dirpath, string filename, HashSet<string> ignoreProcessNames)
        {
            Func<FileInfo, bool> checkfileforlock = (FileInfo fi) => filename.Equals(fi.Name, StringComparison.OrdinalIgnoreCase);
            Func<Process, bool> checkprocess = (Process p) => ignoreProcessNames == null || !ignoreProcessNames.Contains(p.ProcessName);

            // filename serves as the search pattern to narrow the listing, and the predicate keeps
            // only an exact, case-insensitive name match. When nothing matches, WhoIsLocking gets
            // an empty array and returns without opening a session.
            var lockers = GetLockingProcesses(dirpath, checkfileforlock, checkprocess, filename);

            return lockers.Any();
        }

        /// <summary>
        /// The array becomes a case-insensitive set; a null array stays null, and the process
        /// filter then accepts every process.
        /// </summary>
        public static bool FileLocked(string dirpath, string filename, params string[] ignoreProcessNames)
            => FileLocked(dirpath, filename, ignoreProcessNames?.ToHashSet(StringComparer.OrdinalIgnoreCase));

        /// <summary>
        /// Returns null when any exception occurs, such as a failed Restart Manager call, so
        /// callers can tell "could not check" from false.
        /// </summary>
        public static bool? TryFileLocked(string dirpath, string filename, params string[] ignoreProcessNames)
        {
            try
            {
                return FileLocked(dirpath, filename, ignoreProcessNames);
            }
            catch (Exception) {}
            return null;
        }

        /// <summary>
        /// An iterator: nothing runs until it is enumerated, so its exceptions surface inside the
        /// caller's Any() call, which lies within the Try wrappers' try blocks. A missing folder
        /// yields nothing.
        /// </summary>
        static IEnumerable<Process> GetLockingProcesses(string dirpath, 
            Func<FileInfo, bool> checkfileforlock = null,
            Func<Process, bool> checkprocess = null,
            string searchPattern = null
            )
        {
            // A null filter accepts everything.
            checkfileforlock = checkfileforlock ?? ((fi) => true);
            checkprocess = checkprocess ?? ((p) => true);

            if (Directory.Exists(dirpath))
            {
                var di = new DirectoryInfo(dirpath);
                var fileinfos = (searchPattern == null ? di.GetFiles() : di.GetFiles(searchPattern))
                    .Where(checkfileforlock);

                var files = fileinfos.Select(fi => fi.FullName).ToArray();
                // ToList runs the whole query before the first yield, so even when Any() stops
                // after one item, every matching file has already been queried in a single
                // session.
                var lockers = FileUtil.WhoIsLocking(files).Where(checkprocess).ToList();
                foreach (Process proc in lockers)
                {
                    yield return proc;
                }
            }
        }

        /// <summary>
        /// Returns true after a successful copy and false on every other path.
        /// </summary>
        public static bool TryCopyFile(string srcDir, string destDir, string filename, bool overwrite = false)
        {
            try
            {

                if (!Directory.Exists(srcDir))
                    return false;

                if (!Directory.Exists(destDir))
                    return false;

                string srcfilename = Path.Combine(srcDir, filename);
                if (!File.Exists(srcfilename))
                    return false;

                string destfilename = Path.Combine(destDir, filename);

                var fi = new FileInfo(srcfilename);
                // With overwrite false, an existing destination makes CopyTo throw; the catch
                // turns that into false.
                fi.CopyTo(destfilename, overwrite);
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Returns true after a successful copy and false on every other path.
        /// </summary>
        public static bool TryCopyFile(string srcfilename, string destfilename, bool overwrite = false)
        {
            try
            {

                if (!File.Exists(srcfilename))
                    return false;

                var fi = new FileInfo(srcfilename);
                // Any exception from the copy, including an existing destination when overwrite is
                // false, ends up as false.
                fi.CopyTo(destfilename, overwrite);
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// A null list is treated as empty, so the private overload's Contains never sees null.
        /// </summary>
        public static bool HasLockedExeAndDlls(string dirname, List<string> ignoreProcessNames)
        {
            if (ignoreProcessNames == null)
                ignoreProcessNames = new List<string>();

            return HasLockedExeAndDlls(dirname, ignoreProcessNames.ToHashSet(StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Any exception becomes null instead of a boolean.
        /// </summary>
        public static bool? TryHasLockedExeAndDlls(string dirname, List<string> ignoreProcessNames)
        {
            try
            {
                return HasLockedExeAndDlls(dirname, ignoreProcessNames);
            }
            catch (Exception) { }
            return null;
        }

        public static bool FileBlocked(string dirname, string filename)
        {
            // Path.Combine returns filename unchanged when it is already a rooted path.
            string filepath = Path.Combine(dirname, filename);

            return FileBlocked(filepath);
        }

        /// <summary>
        /// Copies the file to a sibling with the .testblock extension and back over itself, and
        /// returns true when either copy fails. The temporary copy is removed in every case.
        /// </summary>
        static bool FileBlocked(string filepath)
        {
            // For example, "C:\app\lib.dll" gives "C:\app\lib.testblock"; an existing file with
            // that name is overwritten and then deleted.
            string testfile = Path.ChangeExtension(filepath, ".testblock"); 
            // A file that does not exist counts as not blocked.
            if (!File.Exists(filepath))
                return false;
            try
            {
                // The first copy tests reading; because of &&, the second copy, which writes the
                // original over itself with its own content, runs only when the first one
                // succeeds, and it tests writing.
                return !(TryCopyFile(filepath, testfile, true) && TryCopyFile(testfile, filepath, true));
            }
            finally
            {
                TryDeleteFile(testfile);
            }
        }

        /// <summary>
        /// Returns true after a successful delete and false on every other path.
        /// </summary>
        public static bool TryDeleteFile(string path)
        {
                try
                {
                    // A missing file returns false, the same result as a failed delete.
                    if (!File.Exists(path))
                        return false;

                    File.Delete(path);
                    return true;
                }
                catch (Exception)
                {

                }
                return false;
        }

        public static bool IsNetworkDrive(char driveLetter)
        {
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                // A drive's name has the form "C:\", so its first character is compared
                // case-sensitively with driveLetter; when no drive matches, the method throws
                // ArgumentException.
                if (d.ToString()[0] == driveLetter)
                {
                    return d.DriveType == DriveType.Network;
                }
            }
            throw new ArgumentException();
        }

        public static void CreateFolder(string path)
        {
            // Recurses up to the first existing ancestor and creates the folders on the way back
            // down. GetParent returns null at a root, which ends the recursion.
            var parent = Directory.GetParent(path);
            if (parent != null && !parent.Exists)
            {
                CreateFolder(parent.FullName);
            }
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Copies a folder tree into destDirname. The ignore predicate sees both files and
        /// subfolders, and an ignored subfolder is skipped with everything in it. Returns false on
        /// the first failure.
        /// </summary>
        public static bool CopyDir(string srcDirname, string destDirname, Func<FileSystemInfo,bool> ignore = null)
        {
            // recursively copies everything, overwriting if necessary
            if (!Directory.Exists(destDirname))
            {
                // The destination is created before the source is checked, so a missing source can
                // still leave an empty destination folder behind.
                try
                {
                    Directory.CreateDirectory(destDirname);
                }
                catch (Exception e)
                {
                    Logs.doTryLog("CopyDir: " + e.GetType()?.ToString() + " " + e.Message, LogSeverity.Error);
                    return false;
                }
            }
            if (!Directory.Exists(srcDirname))
            {
                Logs.doTryLog("CopyDir: cannot find srcDir '" + srcDirname + "'", LogSeverity.Error);
                return false;
            }

            DirectoryInfo srcDirinfo = new DirectoryInfo(srcDirname);
            DirectoryInfo destDirinfo = new DirectoryInfo(destDirname);

            // Files are copied before subfolders. The first file that fails logs a warning and
            // returns false, and the files already copied stay in place.
            foreach (var fileinfo in srcDirinfo.GetFiles())
            {
                if (ignore != null && ignore(fileinfo))
                {
                    continue;
                }
                var destpath = Path.Combine(destDirname, fileinfo.Name);
                try
                {
                    fileinfo.CopyTo(destpath, true);
                }
                catch (Exception e)
                {
                    Logs.doTryLog("CopyDir.CopyTo: " + e.Message, LogSeverity.Warning);
                    return false;
                }
            }

            bool res = true;
            foreach (var subdirinfo in srcDirinfo.GetDirectories())
            {
                if (ignore != null && ignore(subdirinfo))
                {
                    continue;
                }
                string subsrcDirname = subdirinfo.FullName;
                string subdestDirname = Path.Combine(destDirname, subdirinfo.Name);
                // Each subfolder recurses with the same predicate, and the loop breaks at the
                // first one that fails.
                res = res && CopyDir(subsrcDirname, subdestDirname, ignore);
                if (!res) break;
            }
            return res;
        }

        /// <summary>
        /// A file that fails is logged and ends the current folder with false. Once a subfolder fails,
        /// the short-circuit on res skips the later ones.
        /// </summary>
        public static bool MakeWritableDirectory(string dirname)
        {
            // clears the read-only attribute of all files in the directory (recursively)
            if (!Directory.Exists(dirname))
            {
                Logs.doTryLog("MakeWritableDirectory: not found '" + dirname + "'", LogSeverity.Error);
                return false;
            }

            // Only files get their attributes changed; the folders' own attributes are left as
            // they are.
            DirectoryInfo dirinfo = new DirectoryInfo(dirname);

            foreach (var fileinfo in dirinfo.GetFiles())
            {
                try
                {
                    string path = fileinfo.FullName;
                    var attrs = File.GetAttributes(path);
                    // Only the ReadOnly bit is cleared, so ReadOnly|Archive becomes Archive, and
                    // files that are already writable are not touched.
                    if ((attrs & FileAttributes.ReadOnly) != 0)
                    {
                        File.SetAttributes(path, attrs & ~FileAttributes.ReadOnly);
                    }

                }
                catch (Exception e)
                {
                    Logs.doTryLog("MakeWritableDirectory(" + dirname + "): " + e.GetType()?.ToString() + " " + e.Message, LogSeverity.Error);
                    return false;
                }
            }

            bool res = true;
            foreach (var subdirinfo in dirinfo.GetDirectories())
            {
                string subdirname = subdirinfo.FullName;
                res = res && MakeWritableDirectory(subdirname);
            }
            return res;
        }

        public static bool BackupDir(string dir)
        {
            // Trailing slashes and spaces are trimmed first, so "C:\app\" gives "C:\app_bck1" and
            // "C:\app_bck2".
            string dirbackup1 = dir.TrimEnd('/', '\\', ' ') + "_bck1";
            string dirbackup2 = dir.TrimEnd('/', '\\', ' ') + "_bck2";
            return BackupDir(dir, dirbackup1, dirbackup2);
        }

        public static bool RollbackDir(string dir)
        {
            string dirbackup1 = dir.TrimEnd('/', '\\', ' ') + "_bck1";
            return RollbackDir(dir, dirbackup1);
        }

        /// <summary>
        /// CopyDir overwrites but never deletes, so files added to dir after the backup was made
        /// remain after the rollback.
        /// </summary>
        public static bool RollbackDir(string dir, string bck1)
        {
            return CopyDir(bck1, dir);
        }

        /// <summary>
        /// Rotates the backups: bck2 is deleted, bck1 is copied to bck2, bck1 is deleted, and dir
        /// is copied to bck1, leaving bck1 as the newest backup and bck2 as the previous one. Each
        /// step runs only while every earlier step succeeded.
        /// </summary>
        static bool BackupDir(string dir, string bck1, string bck2)
        {
            bool success = true;

            // All three trees are made writable first, so that read-only files do not stop the
            // recursive deletes below.
            if (success && Directory.Exists(dir))
                success = MakeWritableDirectory(dir);
            if (success && Directory.Exists(bck1))
                success = MakeWritableDirectory(bck1);
            if (success && Directory.Exists(bck2))
                success = MakeWritableDirectory(bck2);

            if (success && Directory.Exists(bck2))
            {
                try
                {
                    Directory.Delete(bck2, true);
                }
                catch (Exception e)
                {
                    success = false; // failed, but don't exit
                    Logs.doTryLog("BackupDir#1: " + e.GetType()?.ToString() + " " + e.Message + " " + e?.ToString(), LogSeverity.Error);
                }
            }

            if (success && Directory.Exists(bck1))
            {
                try
                {
                    // bck2 was just deleted, so it ends up holding exactly the old bck1.
                    success = CopyDir(bck1, bck2);
                }
                catch (Exception e)
                {
                    success = false; // failed, but don't exit
                    Logs.doTryLog("BackupDir#2: " + e.GetType()?.ToString() + " " + e.Message, LogSeverity.Error);
                }
            }

            if (success && Directory.Exists(bck1))
            {
                try
                {
                    Directory.Delete(bck1, true);
                }
                catch (Exception e)
                {
                    success = false; // failed, but don't exit
                    Logs.doTryLog("BackupDir#3: " + e.GetType()?.ToString() + " " + e.Message, LogSeverity.Error);
                }
            }

            // When dir does not exist, the rotation still runs and the method returns true with no
            // bck1 left.
            if (success && Directory.Exists(dir))
            {
                try
                {
                    success = CopyDir(dir, bck1);
                }
                catch (Exception e)
                {
                    success = false; // failed, but don't exit
                    Logs.doTryLog("BackupDir#4: " + e.GetType()?.ToString() + " " + e.Message, LogSeverity.Error);
                }
            }

            return success;
        }
    }
}
