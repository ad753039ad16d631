// Stand-in for the clinic's local Sentinel server, which is not part of this repository and is not
// rebuilt here. It serves dk.dll's IServerInterface over HTTP remoting on 127.0.0.1 (and over dk's
// socket transport, RemotingServer, on the port + 10), prints every
// command it gets, answers what the client needs to start and stay connected, and pushes each line
// of XML typed on its standard input to the registered clients. Given ydernumre after the port, it answers
// the client's search for its server (Discovery.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Serialization.Formatters;
using System.Xml;
using dk.dalvilix.Cryptography;
using dk.dalvilix.Util;
using dk.welvelio.Communication;
using dk.welvelio.Log;
using dk.welvelio.Property;
using dk.welvelio.Sockets.Remoting;

namespace LocalServer
{
    public partial class ServerInterface : MarshalByRefObject, IServerInterface
    {
        readonly Dictionary<string, AsyncReply> clients = new Dictionary<string, AsyncReply>();

        public override object InitializeLifetimeService() { return null; }

        public object sendCommand(AsyncReply sender, string payload)
        {
            XmlElement command = Read(sender, payload);
            switch (command.Name)
            {
                case "Register":
                    lock (clients) clients[ComUtil.Value(command, "ClientIdentifier", "")] = sender;
                    return 0;
                case "Unregister":
                    lock (clients) clients.Remove(sender.getSenderIdentifier() ?? "");
                    return 0;
                case "getNewSentinelVersionNumber":
                    return NewVersion(command);
                case "getClientPacket":
                    return ClientPacket(command);
            }
            return 0;
        }

        public object postCommand(AsyncReply sender, string payload)
        {
            XmlElement command = Read(sender, payload);
            Journal(sender, command);
            Registration(sender, command);
            Admin(sender, command);
            if (command.Name == "KeepAlive")
                Push(sender, keepAlive);
            return 0;
        }

        public ILog getLog() { return new RemoteLog(new ConsoleLog()); }

        public IProperties getProperties() { return new RemoteProperties(); }

        XmlElement Read(AsyncReply sender, string payload)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Zip.FromZippedBase64Command(CryptUtils.Decrypt(payload)));
            Console.WriteLine(sender.getSenderIdentifier() + ": " + doc.OuterXml);
            return doc.DocumentElement;
        }

        /// <summary>The KeepAlive answer: status 10, or the last keepalive typed on the input.</summary>
        string keepAlive = "<KeepAlive><Status>10</Status></KeepAlive>";

        public void PushToAll(string xml)
        {
            if (xml.TrimStart().StartsWith("<keepalive", StringComparison.OrdinalIgnoreCase)) keepAlive = xml;
            List<AsyncReply> all;
            lock (clients) all = new List<AsyncReply>(clients.Values);
            foreach (AsyncReply client in all) Push(client, xml);
        }

        static void Push(AsyncReply client, string xml)
        {
            try { client.reply(CryptUtils.Encrypt(Zip.ToZippedBase64Command(xml, 9000))); }
            catch (Exception e) { Console.WriteLine("push failed: " + e.Message); }
        }
    }

    class ConsoleLog : ILog
    {
        public void log(string logMessage, LogSeverity severity) { Console.WriteLine("log " + severity + ": " + logMessage); }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            args = ServerInterface.TakeUpdatesOption(args);
            int port = args.Length > 0 ? int.Parse(args[0]) : 9051;
            CryptUtils.InitCryptUtils("CRYPT_PASSPHRASE_PLACEHOLDER");
            ChannelServices.RegisterChannel(new HttpChannel(new Hashtable { { "port", port }, { "bindTo", "127.0.0.1" } },
                new SoapClientFormatterSinkProvider(), new SoapServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full }), false);
            RemotingConfiguration.ApplicationName = "SentinelLocalServer";
            ServerInterface server = new ServerInterface();
            RemotingServices.Marshal(server, "ServerInterface");
            RemotingServer socketServer = new RemotingServer(new IPEndPoint(IPAddress.Loopback, port + 10));
            socketServer.Publish(server, "ServerInterface");
            socketServer.Start();
            Console.WriteLine("SentinelLocalServer listening on 127.0.0.1:" + port);
            if (args.Length > 1) Discovery.Start(port, args[1]);
            string line;
            while ((line = Console.ReadLine()) != null)
                if (line.StartsWith("rows ")) server.PrintRows(line.Substring(5).Trim());
                else if (line.Trim().Length > 0) server.PushToAll(line);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
