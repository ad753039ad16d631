/*
 * Converts text to a LogSeverity, accepting a number or a name.
 */
using System;
using dk.dalvilix.Util;

namespace dk.welvelio.Log
{
    public class LogSeverityUtil
    {
        public static LogSeverity Parse(string severity, LogSeverity defSeverity)
        {
            LogSeverity result = defSeverity;

            // Any exception from either branch leaves result at defSeverity.
            try
            {
                int r;
                if (int.TryParse(severity, out r))
                {
                    // Any integer is cast, even one that matches no named severity.
                    result = (LogSeverity)r;
                }
                else
                {
                    result = DivUtil.EnumParse<LogSeverity>(severity, defSeverity, true);
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
