/*
 * Runs an action at most once per minimum interval. The first call always runs it, and later calls
 * run it only when more than minIntervalms milliseconds have passed since the previous run ended.
 */
using System;
using System.Diagnostics;

namespace dk.dalvilix.Util
{
    public class DoWorkAtMostEvery
    {
        /// <summary>
        /// Null until the first run; restarted after every run.
        /// </summary>
        private Stopwatch stopWatch;
        private int minIntervalms;
        private Action action;

        public DoWorkAtMostEvery(Action action, int minIntervalms)
        {
            this.minIntervalms = minIntervalms;
            this.action = action;
        }

        public bool DoWorkIfItIsTime()
        {
            if ((stopWatch == null) || (stopWatch.ElapsedMilliseconds > minIntervalms))
            {
                try
                {
                    action();
                    return true;
                }
                finally
                {
                    // Restarting in finally means a run that throws still counts, and the
                    // exception still reaches the caller.
                    stopWatch = Stopwatch.StartNew();
                }
            }
            return false;
        }

    }
}
