namespace dk.welvelio.Log
{
    /// <summary>
    /// Ordered from least to most severe; the logs keep a message when its severity is at or
    /// above Logs.minSeverity. Aliases share the value of the name they stand for.
    /// </summary>
    public enum LogSeverity
    {
        Debug = 0,
        Informational = 1,
        Information = Informational,
        Info = Informational,
        INFO = Informational,
        Notice = 2,
        Important = 3,
        Warning = 4,
        Failure = 5,
        Error = 6,
        ERROR = Error
    }
}
