/*
 * Static registry of named ILog sinks with a process-wide minimum severity, plus a per-thread
 * trace buffer. Callers register sinks with setLog, optionally scoped to the current thread, and
 * write through doLog or doTryLog, which resolve a sink with getLog. The doTry forms swallow every
 * exception and return false. doTryLogState can log a state line and append it to the calling
 * thread's bounded trace queue, which DumpTraces writes to the default log; a Logs instance
 * forwards to the sink registered under its name.
 */
using System;
using System.Collections.Generic;
using dk.dalvilix.Util;
using System.Threading;

namespace dk.welvelio.Log
{
    public class Logs : ILog
    {
        #region minSeverity
        /// <summary>
        /// Read and written under the Logs type lock; Log.log and RemoteLog.log compare against it.
        /// </summary>
        private static dk.welvelio.Log.LogSeverity FMinSeverity = LogSeverity.Informational;

        public static LogSeverity minSeverity
        {
            get
            {
                lock (typeof(Logs))
                {
                    return FMinSeverity;
                }
            }
            set
            {
                lock (typeof(Logs))
                {
                    FMinSeverity = value;
                }
            }
        }

        public static void SetMinSeverity(string severity)
        {
            // Text that cannot be parsed resets the level to Informational.
            minSeverity = LogSeverityUtil.Parse(severity, LogSeverity.Informational);
        }
        #endregion

        /// <summary>
        /// Guarded by locking the dictionary itself; keys are plain names or thread-scoped names.
        /// </summary>
        private static Dictionary<string, ILog> logs = new Dictionary<string, ILog>();
        /// <summary>
        /// Trace queues keyed by managed thread id, guarded by locking this dictionary.
        /// </summary>
        private static Dictionary<int, Queue<string>> threadTrace = new Dictionary<int, Queue<string>>();
        /// <summary>
        /// Created during static initialization; it is the last resort when no sink matches.
        /// </summary>
        private static FileLog defaultFileLog = new FileLog();

        public static void setLog(ILog log)
        {
            setLog("", log);
        }

        public static void setLog(String name, ILog log)
        {
            setLog(name, log, false);
        }

        public static void setLog(ILog log, bool threadRelated)
        {
            setLog("", log, threadRelated);
        }


        private static string ThreadRelatedName(string name) 
        {
            // Example: name "db" on thread 7 gives "db___7"; the empty name gives "___7".
            return name + "___" + Thread.CurrentThread.ManagedThreadId.ToString();
        }

        public static void setLog(String name, ILog log, bool threadRelated)
        {
            if (threadRelated)
            {
                name = ThreadRelatedName(name);
            }
            lock (logs)
            {
                // Passing null unregisters the name; otherwise a later call for the same key
                // replaces the earlier sink.
                if (log == null)
                {
                    logs.Remove(name);
                }
                else
                {
                    logs[name] = log;
                }
            }
        }

        public static ILog getLog()
        {
            lock (logs)
            {
                return getLog("");
            }
        }

        private static ILog TryGetLog(string name)
        {
            if (logs.ContainsKey(name))
            {
                return logs[name];
            }
            return null;
        }

        /// <summary>
        /// Lookup order: this thread's log for the name, then the shared log for the name, then the
        /// default "" log, and finally one shared FileLog with the default path.
        /// </summary>
        public static ILog getLog(String name)
        {
            ILog log = null;
            lock (logs)
            {
                // Both lookups happen under one lock, so a concurrent setLog cannot land between
                // them.
                log = TryGetLog(ThreadRelatedName(name));
                if (log == null)
                {
                    log = getBasicLog(name);
                }
            }
            if ((log == null) && (name != ""))
            {
                log = getLog();
            }
            if (log == null)
            {
                return defaultFileLog;
            }
            return log;
        }

        public static ILog getBasicLog(String name)
        {
            lock (logs)
            {
                return TryGetLog(name);
            }
        }

        public static void doLog(string name, string logMessage, LogSeverity severity)
        {
            // Exceptions from the sink reach the caller here; the doTryLog forms catch them.
            getLog(name).log(logMessage, severity);
        }

        public static bool doTryLog(string name, string logMessage, LogSeverity severity)
        {
            try
            {
                doLog(name, logMessage, severity);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool doTryLog(string name, LogSeverity severity, String logFormat, params object[] args)
        {
            try
            {
                // A format error from string.Format is caught too, so a bad format string returns
                // false without logging.
                doLog(name, string.Format(logFormat, args), severity);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void doLog(string logMessage, LogSeverity severity)
        {
            doLog("", logMessage, severity);
        }

        public static bool doTryLog(string logMessage, LogSeverity severity)
        {
            try
            {
                doLog(logMessage, severity);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool doTryLog(LogSeverity severity, String logFormat, params object[] args)
        {
            try
            {
                doLog(string.Format(logFormat, args), severity);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region ILog Members

        private string name = "";

        public Logs()
        {
            name = "";
        }

        public Logs(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Resolves the sink on every call, so a later setLog for this name takes effect at once.
        /// </summary>
        public void log(string logMessage, LogSeverity severity)
        {
            getLog(name).log(logMessage, severity);
        }
        
        #endregion

        public static void doTryLogState(Type clazz, String method, String position, String description)
        {
            doTryLogState(clazz, method, position, description, LogSeverity.Important);
        }

        public static void doTryLogState(Type clazz, String method, String position, String description, LogSeverity logSeverity)
        {
            doTryLogState("", clazz, method, position, description, logSeverity);
        }

        public static void doTryLogState(String logname, Type clazz, String method, String position, String description, LogSeverity logSeverity)
        {
            // LogStates is read on every call; when set, the state line goes to the named log at
            // the given severity.
            if (dk.welvelio.Property.Props.LogStates.GetValue())
            {
                string logMessage = string.Format("State [{0}]: {1}.{2} {3} {4}",
                        Thread.CurrentThread.ManagedThreadId, clazz.Name, method, position, description);
                doTryLog(logname, logMessage, logSeverity);
            }

            // TraceStates is the per-thread buffer length; zero or less turns tracing off.
            int traceStates = dk.welvelio.Property.Props.TraceStates.GetValue();
            if (traceStates > 0)
            {
                int threadId = Thread.CurrentThread.ManagedThreadId;
                string logMessage = String.Format("{0} [{1}] [{2}] {3}.{4} {5} {6}",
                    DateTime.Now.ToString(), "TRACE", threadId, clazz.Name, method, position, description);

                Queue<string> queue = null;
                lock (threadTrace)
                {
                    if (!threadTrace.ContainsKey(threadId))
                    {
                        threadTrace.Add(threadId, new Queue<string>());
                    }
                    queue = threadTrace[threadId];
                    // Trims before adding so the queue holds at most traceStates entries; the queue
                    // is modified under the dictionary lock, which DumpTraces holds too.
                    while (queue.Count >= traceStates)
                        queue.Dequeue();
                    queue.Enqueue(logMessage);
                }
            }
        }

        public static void DumpTraces(bool clear)
        {
            // The length is read again here, so if TraceStates has shrunk since recording, older
            // entries are dropped before dumping; with 0 every queue is emptied.
            int traceStates = dk.welvelio.Property.Props.TraceStates.GetValue();
            lock (threadTrace)
            {
                foreach (Queue<string> queue in threadTrace.Values)
                {
                    while (queue.Count > traceStates)
                    {
                        queue.Dequeue();
                    }
                    // Each queue is written oldest first to the default log at Important, which
                    // still passes the minimum-severity check; iteration runs over a copy of the
                    // queue.
                    foreach (string msg in queue.ToArray())
                    {
                        doTryLog(msg, LogSeverity.Important);
                    }
                    if (clear)
                    {
                        // Clearing empties the queue but keeps its thread's entry in the
                        // dictionary.
                        queue.Clear();
                    }
                }
            }
        }
    }
}
