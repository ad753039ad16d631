/*
 * Abstract base for sinks. log prefixes a non-empty LogId and drops messages below the global
 * Logs.minSeverity. It passes the rest to the subclass's doLog under a lock on the instance, so
 * one sink writes one message at a time.
 */
namespace dk.welvelio.Log
{
    public abstract class Log : ILog
    {
        #region ILog Members

        public string LogId { get; set; }

        public Log()
        {
        }

        public Log(string LogId)
        {
            this.LogId = LogId;
        }

        public void log(string logMessage, LogSeverity severity)
        {
            if (!string.IsNullOrEmpty(LogId))
            {
                // Example: LogId "db" and message "start" give "db start".
                logMessage = LogId + " " + logMessage;
            }
            lock (this)
            {
                if (severity >= Logs.minSeverity)
                {
                    doLog(logMessage, severity);
                }
            }
        }
        #endregion

        protected abstract void doLog(string logMessage, LogSeverity severity);
    }
}
