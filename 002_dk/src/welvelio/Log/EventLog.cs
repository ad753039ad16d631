/*
 * Log sink that writes each message as an entry in a Windows event log, on a chosen machine, log
 * name and source. Log.log filters and prefixes the message, then calls doLog. doLog registers the
 * source when needed, formats severity, local time and message as comma-separated text, and maps
 * the severity to an entry type.
 */
using System;
using System.Text;
using dk.dalvilix.Util;

namespace dk.welvelio.Log
{
    public class EventLog : Log
    {
        private string _EventLogName = "";  
        public string EventLogName 
        { 
            get { return _EventLogName; }
            set { _EventLogName = value; }
        }

        private string _EventLogSource;
        public string EventLogSource
        {
            get { return _EventLogSource; }
            set { _EventLogSource = value; }
        }

        private string _MachineName = "";
        public string MachineName 
        {
            get { return _MachineName; }
            set { _MachineName = value; }
        }

        public EventLog(string machinename, string eventlogname, string eventlogsource)
        {
            MachineName = machinename;
            EventLogName = eventlogname;
            EventLogSource = eventlogsource;
        }

        public EventLog(string eventlogname, string eventlogsource)
        {
            // "." names the local machine.
            MachineName = ".";
            EventLogName = eventlogname;
            EventLogSource = eventlogsource;
        }

        public EventLog(string eventlogsource)
        {
            MachineName = ".";
            EventLogName = "Application";
            EventLogSource = eventlogsource;
        }

        public EventLog()
        {
            MachineName = ".";
            EventLogName = "Application";
            // Without arguments the source is the application name from the AppDomain setup,
            // written to the Application log.
            EventLogSource = AppDomain.CurrentDomain.SetupInformation.ApplicationName;
        }

        protected override void doLog(string logMessage, LogSeverity severity)
        {
            // Base Log.log already holds this lock; Monitor locks are re-entrant, so taking it
            // again here does not block.
            lock (this)
            {
                StringBuilder sb = new StringBuilder();
                System.Diagnostics.EventLog elog = new System.Diagnostics.EventLog();
                // The source is registered, tied to _EventLogName, only when it does not exist
                // yet; an existing source keeps the log it was registered with, and WriteEntry
                // goes there.
                if (!System.Diagnostics.EventLog.SourceExists(_EventLogSource))
                {
                    System.Diagnostics.EventLog.CreateEventSource(_EventLogSource, _EventLogName);
                }
                elog.Source = _EventLogSource;
                elog.MachineName = _MachineName;

                System.Diagnostics.EventLogEntryType type = LogSeverity2EventLogEntryType(severity, System.Diagnostics.EventLogEntryType.Information);

                // Example entry text: Warning, a comma, the local time in the current culture's
                // format, a comma, then the message.
                sb.Append(severity.ToString()).Append(",").Append(DateTime.Now).Append(",").Append(logMessage);
                elog.WriteEntry(sb.ToString(), type);
                elog.Dispose();
            }
        }

        /// <summary>
        /// Debug, Informational and Important all become Information, and Failure becomes
        /// FailureAudit; a severity not listed returns defEventLogEntryType unchanged.
        /// </summary>
        private static System.Diagnostics.EventLogEntryType LogSeverity2EventLogEntryType(LogSeverity severity, System.Diagnostics.EventLogEntryType defEventLogEntryType)
        {
            System.Diagnostics.EventLogEntryType type = defEventLogEntryType;

            switch (severity)
            {
                case LogSeverity.Debug:
                    type = System.Diagnostics.EventLogEntryType.Information;
                    break;
                case LogSeverity.Informational:
                    type = System.Diagnostics.EventLogEntryType.Information;
                    break;
                case LogSeverity.Important:
                    type = System.Diagnostics.EventLogEntryType.Information;
                    break;
                case LogSeverity.Failure:
                    type = System.Diagnostics.EventLogEntryType.FailureAudit;
                    break;
                case LogSeverity.Warning:
                    type = System.Diagnostics.EventLogEntryType.Warning;
                    break;
                case LogSeverity.Error:
                    type = System.Diagnostics.EventLogEntryType.Error;
                    break;
            }
            return type;
        }
    }
}
