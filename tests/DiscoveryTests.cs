using System.IO;
using System.Threading;
using Xunit;

namespace Sentinel.Tests
{
    /// <summary>
    /// Client.exe started with an empty LocalServerHost searches 127.0.0.1:9052 (Client.FindLocalServer) and picks
    /// among the stand-ins that answer (gui_FindServersSuccess / gui_FindServersFailure); the FindServer dialog is
    /// found and worked on the test's X display with xdotool.
    /// </summary>
    public class DiscoveryTests : Programs
    {
        const int ClientPort = 9250, PortA = 9251, PortB = 9281;

        Started StartServer(int port, string ydernumre)
        {
            Started p = Start("LocalServer.exe", port + " " + ydernumre);
            WaitFor(() => p.Count("listening on") > 0, 20);
            Thread.Sleep(500);
            return p;
        }

        Started StartClient(string usedYdernr)
        {
            Settings(Property("ClientPort", ClientPort) + Property("DiscoveryAddress", "127.0.0.1") + Property("UsedYdernr", usedYdernr));
            return Start("Client.exe", "");
        }

        /// Waits for the dialog showing the label text, then clicks at (x, y) in the dialog, typing text first when given.
        static void Dialog(string label, int x, int y, string text = null)
        {
            WaitFor(() => Run("xdotool", "search --name \"" + label + "\"") != "", 30);
            string w = Run("xdotool", "search --name \"efter Server$\"");
            if (text != null)
            {
                // The click at (180, 170) focuses the dialog's text field before typing; when
                // several servers are found, the ydernr typed there picks the server that Soeg
                // connects to.
                Run("xdotool", "mousemove --window " + w + " 180 170 click 1");
                Run("xdotool", "type " + text);
            }
            Thread.Sleep(300);
            Run("xdotool", "mousemove --window " + w + " " + x + " " + y + " click 1");
        }

        const int SoegX = 105, AfbrydX = 235, ButtonY = 220;

        [Fact]
        public void OneServerIsFoundSavedAndConnected()
        {
            Started a = StartServer(PortA, "11111");
            StartClient("");
            WaitFor(() => a.Count("<Register>") > 0, 30);
            // Finding exactly one server stores its host and port in Client.properties; the
            // patterns allow whitespace between the Key and Value elements.
            string settings = File.ReadAllText(Path.Combine(Dir, "Client.properties"));
            Assert.Matches("LocalServerHost</Key>\\s*<Value>127.0.0.1<", settings);
            Assert.Matches("LocalServerPort</Key>\\s*<Value>" + PortA + "<", settings);
        }

        [Fact]
        public void SeveralWithoutMatchAskForTheYdernrAndSoegConnectsToThatOne()
        {
            Started a = StartServer(PortA, "11111");
            Started b = StartServer(PortB, "22222");
            StartClient("99999");
            Dialog("Der er fundet flere Servere!", SoegX, ButtonY, "22222");
            WaitFor(() => b.Count("<Register>") > 0, 30);
            Assert.False(a.Count("<Register>") > 0);
        }

        [Fact]
        public void OneServerWithOtherYdernrIsNotFoundAndSoegTakesItWithoutYdernr()
        {
            Started a = StartServer(PortA, "11111");
            StartClient("99999");
            Dialog("Der er IKKE fundet Servere!", SoegX, ButtonY);
            WaitFor(() => a.Count("<Register>") > 0, 30);
        }

        [Fact]
        public void NoAnswerSaysNoneFoundAndAfbrydEndsTheClient()
        {
            Started client = StartClient("");
            Dialog("Der er IKKE fundet Servere!", AfbrydX, ButtonY);
            Assert.True(client.Process.WaitForExit(20000));
        }
    }
}
