/*
 * ILog sink that discards every message.
 */
namespace dk.welvelio.Log
{
    public class NoLog : ILog
    {
        #region ILog Members

        public void log(string logMessage, LogSeverity severity)
        {
        }

        #endregion
    }
}
