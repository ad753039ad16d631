namespace Sentinel.BroadCast
{
    /// <summary>
    /// A local server that answered a search: its address, its remoting port and its ydernumre.
    /// </summary>
    public class Servers
    {
        public string ipAddress;
        public int port;
        public string ydernumre;
    }
}
