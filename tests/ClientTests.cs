using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Sentinel.Tests
{
    /// <summary>
    /// Client.exe as a user starts it, against the local server stand-in, both as processes.
    /// </summary>
    [Collection("Client.exe")]
    public class ClientTests : Programs
    {
        const int ServerPort = 9151, ClientPort = 9150;

        public ClientTests() : base(ServerPort, ClientPort) { }

        [Fact]
        public void StartRegistersKeepsAliveAndTheJournalsExitUnregistersAndEnds()
        {
            WaitFor(() => Server.Count("<Register>") == 1, 30);
            WaitFor(() => Server.Count("<KeepAlive>") >= 2, 30);
            Assert.Contains("er startet og lytter paa port " + ClientPort, File.ReadAllText(Path.Combine(Dir, "Client.log")));

            // lukSentinel takes the tray's Afslut path: Client.gui_lukSentinel.
            Assert.Equal(0, Journal.lukSentinel(""));
            WaitFor(() => Server.Count("<Unregister") == 1, 20);
            Assert.True(Client.Process.WaitForExit(20000));
        }

        [Fact]
        public void LostServerIsFoundAgainWhenItIsBack()
        {
            WaitFor(() => Server.Count("<KeepAlive>") >= 1, 40);
            Server.Process.Kill();
            Thread.Sleep(12000);
            Started again = Start("LocalServer.exe", ServerPort.ToString());
            WaitFor(() => again.Count("<Register>") == 1, 40);
            WaitFor(() => again.Count("<KeepAlive>") >= 1, 20);
        }
    }

    /// <summary>
    /// Client.exe with UseSocketConnection Yes, reaching the stand-in over dk's socket transport (its port + 10).
    /// </summary>
    [Collection("Client.exe")]
    public class SocketClientTests : Programs
    {
        public SocketClientTests() { Start(9381, 9380, "", Property("UseSocketConnection", "Yes")); }

        [Fact]
        public void SocketTransportRegistersAndKeepsAlive()
        {
            WaitFor(() => Server.Count("<Register>") == 1, 30);
            WaitFor(() => Server.Count("<KeepAlive>") >= 1, 30);
        }
    }
}
