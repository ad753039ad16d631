using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using dk.welvelio.Property;

namespace Sentinel.BroadCast
{
    /// <summary>
    /// UDP discovery of the local servers. BeginSearch sends the datagram "FindServers|listenport" to the
    /// discovery address (setting DiscoveryAddress, default the LAN broadcast address) on the server's search
    /// port; each server answers "port|ydernumre" to the sender's listen port. Answers are collected until the
    /// timeout, then success gets them, or failure gets NoAnswer when none came and SocketError when no listen
    /// port of the sessions' port pairs (listenPort + 2k) was free or the search could not be sent.
    /// </summary>
    public class FindServers
    {
        public const string DiscoveryAddressPropName = "DiscoveryAddress";
        public const string Request = "FindServers";
        public const int NoAnswer = -1;
        public const int SocketError = -2;

        private int listenPort;
        private int maxSessions;
        private int timeoutMs;
        private UdpClient listener;

        public FindServers(int listenPort, int maxSessions, int timeoutMs)
        {
            this.listenPort = listenPort;
            this.maxSessions = maxSessions;
            this.timeoutMs = timeoutMs;
        }

        public void BeginSearch(int serverPort, FindServersSuccessDelegate success, FindServersFailureDelegate failure)
        {
            IPAddress address = IPAddress.Parse(Props.GetStr(DiscoveryAddressPropName, IPAddress.Broadcast.ToString()));
            new Thread(() => Search(new IPEndPoint(address, serverPort), success, failure)) { IsBackground = true }.Start();
        }

        private void Search(IPEndPoint target, FindServersSuccessDelegate success, FindServersFailureDelegate failure)
        {
            List<Servers> servers = new List<Servers>();
            try
            {
                for (int k = 0; listener == null; k++)
                {
                    try { listener = new UdpClient(listenPort + 2 * k); }
                    catch (SocketException) { if (k + 1 >= maxSessions) throw; }
                }
                UdpClient udp = listener;
                udp.EnableBroadcast = true;
                byte[] request = Encoding.UTF8.GetBytes(Request + "|" + ((IPEndPoint)udp.Client.LocalEndPoint).Port);
                udp.Send(request, request.Length, target);

                DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
                while (udp.Client.Poll((int)Math.Max(0, (end - DateTime.Now).TotalMilliseconds) * 1000, SelectMode.SelectRead))
                {
                    IPEndPoint from = null;
                    string[] answer = Encoding.UTF8.GetString(udp.Receive(ref from)).Split('|');
                    servers.Add(new Servers { ipAddress = from.Address.ToString(), port = int.Parse(answer[0]), ydernumre = answer[1] });
                }
            }
            catch (Exception)
            {
                if (servers.Count == 0)
                {
                    failure(SocketError);
                    return;
                }
            }
            if (servers.Count > 0) success(servers);
            else failure(NoAnswer);
        }

        public void StopListen()
        {
            UdpClient udp = listener;
            listener = null;
            if (udp != null) udp.Close();
        }
    }
}
