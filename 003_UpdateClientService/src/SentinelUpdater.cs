using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using ICSharpCode.SharpZipLib.Zip;

using dk.welvelio.Log;
using dk.welvelio.Property;
using Sentinel;

namespace UpdateClientService
{
	/// <summary>
	/// Server, der kører UpdateClient logikken 
	/// Implementeret som singleton
	/// </summary>
	class SentinelUpdater
	{
		private static object synchRoot = new Object();
		private static SentinelUpdater singleton = null;
		/// <summary>
		/// Makes OnCreated handle one update at a time; Created events arriving while one runs are
		/// dropped, not queued.
		/// </summary>
		private static bool ishandlingupdate = false;
		private const string SIGNAL_FILE = "new.txt";
		private const string DIR_TEMP = "_tmp";
		private FileSystemWatcher watcher;

		/// <summary>
		/// Constructor- kaldes fra singleton getInstance() metoden
		/// </summary>
		private SentinelUpdater()
		{
		}
      
		/// <summary>
		/// retunerer instance af singleton media Service
		/// </summary>
		public static SentinelUpdater getInstance() 
		{
			// Ensures a single instance even when several threads call first at once.
			lock (synchRoot) 
			{
				if (singleton == null) 
				{
					singleton = new SentinelUpdater();
				}
				return singleton;
			}
		}

		/// <summary>
		/// Start metode
		/// </summary>
		public void start()
		{
			// Sæt Props og Log op
			Assembly asem = Assembly.GetExecutingAssembly();
			IProperties p = new RegistryProperties(Registry.CurrentUser, @"Software\Sentinel");
			Props.SetProps("local", p);	// kan bruges til overridning (hvis nødvendigt)
			
			// Client.properties next to the assembly is used unless the registry props under
			// CurrentUser\Software\Sentinel set UseLocalUserProps to 1; the registry props then
			// stay the default set.
			if (Props.GetStr("local", "UseLocalUserProps", "0") != "1")
			{
				// Bestem sti til .props og .log filen
				string dirAsem = Path.GetDirectoryName(asem.Location);
				p = new FileProperties(dirAsem + @"\Client.properties");
			}
			Props.SetProps(p);	

			ILog log;
			// A LogFile prop overrides the default log, which is the assembly path with a .log
			// extension.
			if (Props.GetStr("LogFile","") != "")
				log = new FileLog(Props.GetStr("LogFile",""));
			else
				log = new FileLog(Path.ChangeExtension(asem.Location,".log"));
			Logs.setLog(log);
			
			String destRootDir = Props.GetStr(Constants.UpdClientNewZipDirPropName, Constants.defaultUpdClientNewZipDir);
			destRootDir = destRootDir.TrimEnd('/','\\',' ');
			String dirTemp = destRootDir + DIR_TEMP;	// e.g. '\' --> '\_tmp'

			// Log lidt info
			Version asemVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
  			Logs.doTryLog("Client UpdateService starter, ver. " + asemVersion.ToString(), LogSeverity.Info);
			Logs.doTryLog("Listening in '" + destRootDir + "'", LogSeverity.Info);
			
			// Create target dir if necessary, delete _tmp dir, delete signalfile
			// reusing _tmp dir gave probs after interuptions
			try
			{
				if (!Directory.Exists(destRootDir))
					Directory.CreateDirectory(destRootDir);
				// A new.txt left from before is removed so the next writer creates it afresh,
				// which is what raises Created.
				deleteSignalFile(Path.Combine(destRootDir, SIGNAL_FILE));
				// Emptying _tmp on every start discards a zip left half-downloaded before a
				// restart.
				if (Directory.Exists(dirTemp))
					Directory.Delete(dirTemp, true);
				if (!Directory.Exists(dirTemp))
					Directory.CreateDirectory(dirTemp);
			}
			catch (Exception ex)
			{
				// Failures here are only logged. If destRootDir does not exist, setting
				// watcher.Path below throws.
				Logs.doTryLog("Clean-up problem: " + ex.ToString(), LogSeverity.Info);
			}
			
			// Now start listening for FileSystemEvents on the signalfile
			watcher = new FileSystemWatcher();
			watcher.Path = destRootDir;
			
			// Watch for changes in LastAccess and LastWrite times, and the renaming of files or directories. 
			watcher.NotifyFilter = NotifyFilters.FileName
				| NotifyFilters.DirectoryName
				| NotifyFilters.LastWrite
				| NotifyFilters.LastAccess;

			// Only new.txt directly in destRootDir is watched, and only its creation is handled.
			watcher.Filter = SIGNAL_FILE;
			
			// Add event handlers.
			watcher.Created += new FileSystemEventHandler(OnCreated);
				
			// Begin watching.
			watcher.EnableRaisingEvents = true;
		}

		/// <summary>
		/// Event handler for when the signalfile is created
		/// </summary>
		public static void OnCreated(object source, FileSystemEventArgs ev)
		{
			// Lets the finally block clear the flag only in the call that set it, so a dropped
			// event cannot reset the flag of the update in progress.
			bool ownsUpdate = false;
			try
			{
				// Do it one single time
				lock(typeof(SentinelUpdater))
				{
					if (ishandlingupdate)
						return;
					else
					{
						ishandlingupdate = true;
						ownsUpdate = true;
					}
				}

				Logs.doTryLog("OnCreated: FilesSystemEvent on " + ev.FullPath + ": " + ev.ChangeType.ToString(), LogSeverity.Info);
				
				// Root dir is the *only* dir we are listening in
				String destRootDir = Props.GetStr(Constants.UpdClientNewZipDirPropName, Constants.defaultUpdClientNewZipDir);
				destRootDir = destRootDir.TrimEnd('/','\\',' ');
				
				// Temp dir is e.g. c:\server\updates\rad\_tmp
				String dirTemp = destRootDir + DIR_TEMP;

				string signalFile = Path.Combine(destRootDir, SIGNAL_FILE);				
				Logs.doTryLog("OnCreated: signalFile = '" + signalFile + "'", LogSeverity.Info);	// diagnostics
				
				// Sleep 5 seconds before deleting signalfile and starting handling the newly downloaded zipfile
				// Do *not* delete the new.txt signalfile immediately - its possibile the zipfile hasn't been flushed yet
				Thread.Sleep(5000);	

				try
				{
					// But do delete signalfile *before* 'installing'
					deleteSignalFile(signalFile);
				
					// Find newly downloaded zipfile
					string downloadedZip = getNewlyDownloadedClientZip(dirTemp);
					if (downloadedZip == null)
						return;	// status 21/22 is set
				
					// Calculate new zipfile destination (without "_tmp")
					string destZip = Path.Combine(destRootDir, Path.GetFileName(downloadedZip));
					
					// Copy the zipfile from downloaded position to destination
					Logs.doTryLog("OnCreated: f1 = '" + downloadedZip + "', f2 = '" + destZip + "'", LogSeverity.Info);
					bool ok = moveZipFile(downloadedZip, destZip);
				
					// Unzip the newly downloaded zipfile (at the destination) into a sub-dir named after the zipfile
					string unzipDir = Path.ChangeExtension(destZip, null);		// Remove '.zip'
					if (ok)
						ok = unzipFile(destZip, unzipDir);
				
					// Start 'Setup' in the newly extracted zip
					if (ok)
					{
						// Find dir of this process, e.g. 'D:\temp\sentinel\updateclient\'
						string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
					
						// Start Setup.exe
						string exeFile = Path.Combine(unzipDir, "Setup.exe");
						Logs.doTryLog("Starter " + exeFile, LogSeverity.Info);
						// Setup.exe gets this service's directory as its argument, quoted so a
						// path with spaces stays one argument; it is not waited for.
						System.Diagnostics.Process.Start(exeFile, "\"" + dir + "\"");
					}
                
					// Finish
					return;
				}
				catch (Exception ex)
				{
					Logs.doTryLog("OnCreated: " + ex.ToString(), LogSeverity.Error);
					// Code 28 covers anything thrown outside the helpers, which set 20 to 27
					// themselves.
					setStatus(28, ex.ToString());
					return;
				}
			}
			finally
			{
				if (ownsUpdate)
				{
					lock(typeof(SentinelUpdater))
					{
						ishandlingupdate = false;
					}
				}
			}
		}
		
		/// <summary>
		/// Attempts to delete signalfile, with intermediate waiting is needed.
		/// Does not throw.
		/// </summary>
		/// <param name="signalFile">Signal file</param>
		private static void deleteSignalFile(string signalFile)
		{
			int neededRepetitions = 0;
			for (int repetitions = 0; repetitions < 5; repetitions++)
			{
				neededRepetitions++;
				try
				{
					File.Delete(signalFile);
				}
				catch (IOException ex)
				{
					// Only IOException is retried, 500 ms apart; the fifth failed attempt sets
					// status 20 instead of waiting. File.Delete on a missing file does not throw.
					if (neededRepetitions < 5)
					{
						Logs.doTryLog("deleteSignalFile exception, type = " + ex.GetType().ToString() + ", " + ex.GetType().Name, LogSeverity.Info);
						Thread.Sleep(500);
					}
					else
					{
						// Give up
						Logs.doTryLog("deleteSignalFile: " + ex.ToString(), LogSeverity.Error);
						setStatus(20, "Cannot delete signalfile " + signalFile);
					}
				}
			}
		}
	
		/// <summary>
		/// Return filename of zipfile (with dir) just downloaded to parameter downloadDir.
		/// returns '<downloadDir>\Client_<version>.zip' otherwise null.
		/// Return null if 0 or more than 1 candiate found.
		/// </summary>
		private static string getNewlyDownloadedClientZip(string downloadDir)
		{
			string filename = null;
			try
			{
				// Find all zipfiles in tempdir
				string [] zipFiles = Directory.GetFiles(downloadDir, "Client_*.zip");
			
				// Find those with proper name (as a precaution)
				int n = 0;	// number found
				foreach (string fileit in zipFiles)
				{
					// Tested on the full path, anchored at the end and ignoring case:
					// Client_1.2.zip and Client_1.2.3.zip qualify, Client_1.zip and
					// Client_1.2.3.4.zip do not.
					if (Regex.Match(fileit, @"client_(\d+\.\d+(\.\d+)?)\.zip$", RegexOptions.IgnoreCase).Success)
					{
						filename = fileit;
						n++;
					}
				}

				// Must be only one such file
				if (n != 1)
				{
					// Several candidates are treated like none, so the last match found is
					// discarded.
					filename = null;
					setStatus(21, n + " files found in " + downloadDir);
				}
			}
			catch (Exception ex)
			{
				Logs.doTryLog("getNewlyDownloadedClientZip: " + ex.ToString(), LogSeverity.Error);
				setStatus(22, (downloadDir != null ? downloadDir : "null") + ": " + ex.ToString());
				filename = null;
			}

			return filename;
		}
		
		/// <summary>
		/// Opret target dir, hvis det ikke eksisterer, og flyt filen 
		/// </summary>
		private static bool moveZipFile(string sourceZip, string destZip)
		{
			bool ok = true;
			
			Logs.doTryLog("moveZipFile: '" + sourceZip + "' --> " + destZip, LogSeverity.Info);
			string destDir = Path.GetDirectoryName(destZip);
			try
			{
				// Opret dir hvis ikke eksisterer
				if (!Directory.Exists(destDir))
				{
					try
					{
						Directory.CreateDirectory(destDir);
					}
					catch (Exception ex)
					{
						Logs.doTryLog("moveZipFile: " + ex.Message, LogSeverity.Error);
						setStatus(23, (sourceZip != null ? sourceZip : "null") + ": " + ex.ToString());
						return false;
					}
				}

				// Hvis zipfil allerede findes (f.eks. et genstart), slet
				if (File.Exists(destZip))
				{
					try
					{
						File.Delete(destZip);
					}
					catch (Exception ex)
					{
						Logs.doTryLog("moveZipFile: " + ex.Message, LogSeverity.Warning);
						setStatus(24, (destZip != null ? destZip : "null") + ": " + ex.ToString());
						return false;
					}
				}

				// Flyt zipfil (giver problemer hvis target eksisterer)
				if (!File.Exists(destZip))
					File.Copy(sourceZip, destZip);
				
				// Slet zipfile i _tmp - den tomme source dir slettes *aldrig* fordi iagttageren (callbacken) på source dir
				// håndterer zipfilen - og nu er vi jo i gang med det..
				try
				{
					// A failure here only sets status 25 and still returns true, since the copy at
					// destZip is what gets unzipped.
					File.Delete(sourceZip);
				}
				catch (Exception ex)
				{
					Logs.doTryLog("moveZipFile: " + ex.Message, LogSeverity.Warning);
					setStatus(25, (sourceZip != null ? sourceZip : "null") + ": " + ex.ToString());
				}
			}
			catch (Exception ex)
			{
				ok = false;
				Logs.doTryLog("moveZipFile: " + ex, LogSeverity.Error);
				setStatus(26, (sourceZip != null ? sourceZip : "null") + ": " + ex.ToString());
			}
			
			return ok;
		}
		
		/// <summary>
		/// unzip zip file to (existing or brand new) destination directory
		/// </summary>
		private static bool unzipFile(string zipFilename, string unzipDir)
		{
			bool ok = false;

			Logs.doTryLog("unzipFile '" + zipFilename + "' --> " + unzipDir, LogSeverity.Info);
			try
			{
				// hvis zipfilen allerede har været uddateret til et newclient/myclient - så første slettes dir
				if (Directory.Exists(unzipDir))
					Directory.Delete(unzipDir, true);

				// Deleting first leaves only this zip's content in unzipDir.
				if (!Directory.Exists(unzipDir))
					Directory.CreateDirectory(unzipDir);
			
				// Udziper zipfilen til den bestemte dir
				FastZip fzip = new FastZip();
				// An empty filter extracts every entry.
				fzip.ExtractZip(zipFilename, unzipDir, "");
				ok = true;
			}
			catch (Exception ex)
			{
				Logs.doTryLog("unzipFile: " + ex, LogSeverity.Error);
				setStatus(27, (zipFilename != null ? zipFilename : "null") + ", " + (unzipDir != null ? unzipDir : "null") + ": " + ex.ToString());
				ok = false;
			}
			
			return ok;
		}

		/// <summary>
		/// Set status props so rest of program can see exception being thrown here.
		/// </summary>
		private static void setStatus(int errornum, string errormsg)
		{
			// Status codes: 20 signal file, 21 and 22 zip lookup, 23 to 26 move, 27 unzip, 28
			// anything else in OnCreated.
			Props.Add(Constants.UpdClientErrornumPropName, errornum.ToString());
			Props.Add(Constants.UpdClientErrormsgPropName, errormsg);
		}
		
		/// <summary>
		/// kaldes når, servicen stoppes.
		/// </summary>
		public void shutdown() 
		{
			// Null when start never reached the watcher setup.
			if (watcher != null)
				watcher.Dispose();
			Logs.doTryLog("Client UpdateService er lukket ned", LogSeverity.Info);
		}
	}
}
