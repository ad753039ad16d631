/*
 * Answers discovery searches for the local server. The constructor binds a UDP socket to the
 * search end point, then starts a background thread that replies to each "FindServers|port"
 * datagram with the fixed "port|ydernumre" bytes. It sends each reply to the searcher's address,
 * at the port named in the request. Dispose closes the socket, which ends that thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Sentinel.BroadCast
{
    /// <summary>
    /// The local server's side of FindServers: listens on the search port and answers each search with
    /// "port|ydernumre" to the searcher's listen port.
    /// </summary>
    public class FindServersResponder : IDisposable
    {
        private UdpClient udp;

        public FindServersResponder(IPEndPoint searchEndPoint, int port, string ydernumre)
        {
            // Binding happens before the thread starts, so a search port already in use throws
            // from the constructor and no listener thread is left running.
            udp = new UdpClient(searchEndPoint);
            byte[] answer = Encoding.UTF8.GetBytes(port + "|" + ydernumre);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        IPEndPoint from = null;
                        string[] request = Encoding.UTF8.GetString(udp.Receive(ref from)).Split('|');
                        if (request[0] == FindServers.Request)
                            udp.Send(answer, answer.Length, new IPEndPoint(from.Address, int.Parse(request[1])));
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Closing the socket makes the blocked Receive throw SocketException or
        /// ObjectDisposedException, and both are caught to end the loop quietly.
        /// </summary>
        public void Dispose()
        {
            udp.Close();
        }
    }
}
