/*
 * Log sink that appends one line per message to a text file, opening and closing the file on every
 * write so no handle is held between messages.
 */
using System;
using System.IO;

namespace dk.welvelio.Log
{
    public class FileLog : Log
    {
        public string FileName {get;private set;}

        public FileLog(string filename)
        {
            FileName = filename;
        }

        public FileLog(string LogId, string filename)
            :base(LogId)
        {
            FileName = filename;
        }

        public FileLog()
        {           
            AppDomain ad = AppDomain.CurrentDomain;
            // Default path: the application base directory, a backslash, then the AppDomain
            // friendly name without its extension plus .log, so App.exe gives App.log.
            FileName = ad.BaseDirectory + "\\" + Path.GetFileNameWithoutExtension(ad.FriendlyName) + ".log";
        }

        protected override void doLog(string logMessage, LogSeverity severity)
        {
            using (System.IO.FileStream fs = new FileStream(FileName, FileMode.Append, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    // Line format: local time, severity in brackets, then the message.
                    sw.WriteLine(String.Format("{0} [{1}] {2}", DateTime.Now.ToString(), severity.ToString(), logMessage));
                    sw.Flush();
                }
            }
        }
    }
}
