// Stand-in for the local server's answer to the client's UDP search (Sentinel.BroadCast). Each stand-in answers
// with dk.dll's FindServersResponder on UDP 127.0.0.1:<its port>. Only one socket on this machine gets the datagrams
// sent to 127.0.0.1:9052 (where servers on separate machines each get the broadcast), so the first stand-in holds
// 9052 and hands each search on to every stand-in's responder; later ones tell it their port ("Peer|port").
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sentinel.BroadCast;

namespace LocalServer
{
    static class Discovery
    {
        public const int SearchPort = 9052;

        public static void Start(int port, string ydernumre)
        {
            new FindServersResponder(new IPEndPoint(IPAddress.Loopback, port), port, ydernumre);
            IPEndPoint search = new IPEndPoint(IPAddress.Loopback, SearchPort);
            UdpClient relay = new UdpClient(AddressFamily.InterNetwork) { ExclusiveAddressUse = true };
            try { relay.Client.Bind(search); }
            catch (SocketException)
            {
                byte[] peer = Encoding.UTF8.GetBytes("Peer|" + port);
                new UdpClient().Send(peer, peer.Length, search);
                return;
            }
            List<int> ports = new List<int> { port };
            new Thread(() =>
            {
                while (true)
                {
                    IPEndPoint from = null;
                    byte[] data = relay.Receive(ref from);
                    string[] fields = Encoding.UTF8.GetString(data).Split('|');
                    if (fields[0] == "Peer") ports.Add(int.Parse(fields[1]));
                    else foreach (int p in ports) relay.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, p));
                }
            }) { IsBackground = true }.Start();
            Console.WriteLine("answering searches on 127.0.0.1:" + SearchPort);
        }
    }
}
