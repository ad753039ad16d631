namespace dk.welvelio.Log
{
    /// <summary>
    /// A target for log messages.
    /// </summary>
    public interface ILog
    {
        void log(string logMessage, LogSeverity severity);
    }
}
