using System.Collections.Generic;

namespace Sentinel.BroadCast
{
    public delegate void FindServersSuccessDelegate(List<Servers> servers);

    /// <summary>
    /// code is FindServers.NoAnswer (-1) or FindServers.SocketError (-2).
    /// </summary>
    public delegate void FindServersFailureDelegate(int code);
}
