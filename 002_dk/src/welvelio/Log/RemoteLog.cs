/*
 * ILog that can be used across .NET Remoting. As a MarshalByRefObject, calls from another
 * AppDomain run in the hosting domain. There the message is checked against that domain's minimum
 * severity and sent to the wrapped sink, or, without one, to the sink Logs resolves for this
 * class's full type name.
 */
using System;
using dk.dalvilix.Util;

namespace dk.welvelio.Log
{
    public class RemoteLog : MarshalByRefObject, ILog
    {
        private ILog internalLog;

        public RemoteLog()
        {
        }

        public RemoteLog(ILog log)
        {
            internalLog = log;
        }

        public override object InitializeLifetimeService()
        {
            System.Runtime.Remoting.Lifetime.ILease lease = (System.Runtime.Remoting.Lifetime.ILease)base.InitializeLifetimeService();

            if (lease.CurrentState == System.Runtime.Remoting.Lifetime.LeaseState.Initial)
            {
                // A zero initial lease time makes the remoted object's lease never expire, so
                // clients can keep using it.
                lease.InitialLeaseTime = TimeSpan.Zero;
            }
            return lease;
        }

        #region ILog Members

        public void log(string logMessage, LogSeverity severity)
        {
            if (severity >= Logs.minSeverity)
            {
                if (internalLog != null)
                {
                    internalLog.log(logMessage, severity);
                }
                else
                {
                    // The name is "dk.welvelio.Log.RemoteLog"; when nothing is registered under
                    // it, Logs.getLog falls back through its lookup order.
                    Logs.getLog(this.GetType().ToString()).log(logMessage, severity);
                }
            }
        }

        #endregion //Implements ILog.
    }
}
