/*
 * Tests three networking pieces in-process: UDP discovery through FindServers against a
 * FindServersResponder, a call round trip through RemotingServer and RemotingClient, and firewall
 * rule creation. Search writes DiscoveryAddress into the shared Props store before searching. That
 * is why the class runs in a collection with parallel runs turned off. The socket tests use fixed
 * loopback ports.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using dk.welvelio.Communication;
using dk.welvelio.Log;
using dk.welvelio.Property;
using dk.welvelio.Sockets.Remoting;
using dk.welvelio.Sockets.Remoting.Tlgs;
using NetFwTypeLib;
using Sentinel.BroadCast;
using Xunit;

namespace Sentinel.Tests
{
    // Alone, so no other test swaps the settings store while a search reads DiscoveryAddress.
    [CollectionDefinition("Network", DisableParallelization = true)]
    public class NetworkCollection { }

    [Collection("Network")]
    public class NetworkTests
    {
        /// <summary>
        /// Returns the error code, which stays 0 when the found-servers callback fires, and hands
        /// back the list. Either callback sets done, and the wait asserts if neither fires within 5
        /// s.
        /// </summary>
        static int Search(int listenPort, int serverPort, out List<Servers> found)
        {
            Props.Add(FindServers.DiscoveryAddressPropName, "127.0.0.1");
            List<Servers> servers = null;
            int code = 0;
            ManualResetEvent done = new ManualResetEvent(false);
            FindServers fs = new FindServers(listenPort, 2, 500);
            fs.BeginSearch(serverPort, s => { servers = s; done.Set(); }, c => { code = c; done.Set(); });
            Assert.True(done.WaitOne(5000));
            // Stopping frees listenPort so the next Search can bind it again.
            fs.StopListen();
            found = servers;
            return code;
        }

        [Fact]
        public void DiscoveryFindsTheResponderAndFailsWithNoAnswerWithoutOne()
        {
            // The responder on port 39052 advertises port 9051 and yder number "012345" to whoever
            // searches.
            using (new FindServersResponder(new IPEndPoint(IPAddress.Loopback, 39052), 9051, "012345"))
            using (new System.Net.Sockets.UdpClient(39049))   // first port of the pair taken: the next session's port answers
            {
                Assert.Equal(0, Search(39049, 39052, out List<Servers> servers));
                Servers server = Assert.Single(servers);
                Assert.Equal("127.0.0.1", server.ipAddress);
                Assert.Equal(9051, server.port);
                Assert.Equal("012345", server.ydernumre);
            }
            // Once the responder is disposed, nothing answers on 39053, so the result is NoAnswer
            // and the list stays null.
            Assert.Equal(FindServers.NoAnswer, Search(39049, 39053, out List<Servers> none));
            Assert.Null(none);
        }

        class Server : IServerInterface
        {
            /// <summary>
            /// sendCommand echoes the sender id and payload, which shows the AsyncReply identifier
            /// crossed the channel. postCommand throws so the exception message can be checked on
            /// the caller's side.
            /// </summary>
            public object sendCommand(AsyncReply sender, string payload) { return sender.getSenderIdentifier() + ":" + payload; }
            public object postCommand(AsyncReply sender, string payload) { throw new InvalidOperationException(payload); }
            public ILog getLog() { return null; }
            public IProperties getProperties() { return null; }
        }

        class Service : IClientService
        {
            /// <summary>
            /// Only lifecycle events are recorded, so their order can be compared; transfer
            /// callbacks are ignored.
            /// </summary>
            public readonly List<string> Events = new List<string>();
            public void Created(BaseTlgClient client) { Events.Add("Created"); }
            public void Connected(BaseTlgClient client) { Events.Add("Connected"); }
            public void TlgTransferred(BaseTlgClient client, Tlg tlg) { }
            public void TlgReceived(BaseTlgClient client, Tlg tlg) { }
            public void Disconnected(BaseTlgClient client) { Events.Add("Disconnected"); }
            public void Closed(BaseTlgClient client) { Events.Add("Closed"); }
        }

        [Fact]
        public void RemotingClientCallsTheServedServerInterface()
        {
            IPEndPoint ep = new IPEndPoint(IPAddress.Loopback, 39061);
            using (RemotingServer server = new RemotingServer(ep))
            {
                server.Publish(new Server(), "ServerInterface");
                server.Start();
                Service service = new Service();
                RemotingClient client = new RemotingClient(ep, service);
                client.Binder = new RemotingBaseSeializationBinder();
                client.Start();
                // The name matches the one given to Publish.
                IServerInterface rlsi = (IServerInterface)client.GetObject(typeof(IServerInterface), "ServerInterface", 10000, false);
                AsyncReply sender = new AsyncReply(null);
                sender.setSenderIdentifier("klient1");
                Assert.Equal("klient1:<keepalive/>", rlsi.sendCommand(sender, "<keepalive/>"));
                // The server's exception must reach the caller with its message unchanged.
                Assert.Equal("<x/>", Assert.Throws<InvalidOperationException>(() => rlsi.postCommand(sender, "<x/>")).Message);
                client.Dispose();
                // Disposing the client while the server is still running must yield exactly
                // Created, Connected, Disconnected, Closed, in that order.
                Assert.Equal(new[] { "Created", "Connected", "Disconnected", "Closed" }, service.Events);
            }
        }

        [Fact]
        public void FirewallRulesAreAddedOncePerDirection()
        {
            string exe = "/opt/sentinel/Client.exe";
            // IN is requested twice, and the count of two below expects the repeat to add no rule.
            foreach (NET_FW_RULE_DIRECTION_ dir in new[] { NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN, NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT, NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN })
                dk.Sentinel.Firewall.Firewall.FWRule(exe, dir, NET_FW_ACTION_.NET_FW_ACTION_ALLOW, true);
            List<INetFwRule> rules = new List<INetFwRule>();
            // Reads every rule of the system policy and keeps those whose application path is the
            // exe.
            foreach (INetFwRule r in new NetFwPolicy2().Rules)
                if (r.ApplicationName == exe) rules.Add(r);
            Assert.Equal(2, rules.Count);
            Assert.Contains(rules, r => r.Direction == NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN && r.Action == NET_FW_ACTION_.NET_FW_ACTION_ALLOW && r.Enabled);
            Assert.Contains(rules, r => r.Direction == NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT);
        }
    }
}
