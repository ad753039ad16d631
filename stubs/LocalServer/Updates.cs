// Stand-in for the local server's client update offer (PROTOCOL.md §14): from the folder given with
// --updates DIR it offers the highest Client_<ver>.zip newer than the asking client and serves it in
// packets. The client's giveStatus reports are printed with every other command (Read).
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using dk.dalvilix.Util;

namespace LocalServer
{
    public partial class ServerInterface
    {
        static string updatesDir;

        /// Takes "--updates DIR" out of the arguments.
        public static string[] TakeUpdatesOption(string[] args)
        {
            int i = Array.IndexOf(args, "--updates");
            if (i < 0 || i + 1 >= args.Length)
                return args;
            updatesDir = args[i + 1];
            string[] rest = new string[args.Length - 2];
            Array.Copy(args, rest, i);
            Array.Copy(args, i + 2, rest, i, args.Length - i - 2);
            return rest;
        }

        /// The update zips in the folder by version (the names UpdateClientService accepts, any case).
        static Version ZipVersion(string file)
        {
            Match m = Regex.Match(Path.GetFileName(file), @"^client_(\d+\.\d+(\.\d+)?)\.zip$", RegexOptions.IgnoreCase);
            return m.Success ? new Version(m.Groups[1].Value) : null;
        }

        static string NewVersion(XmlElement command)
        {
            Version client = new Version(ComUtil.Value(command, "clientVersion", "0.0"));
            string best = null;
            if (updatesDir != null && Directory.Exists(updatesDir))
                foreach (string file in Directory.GetFiles(updatesDir))
                {
                    Version v = ZipVersion(file);
                    if (v != null && v > client && (best == null || v > ZipVersion(best)))
                        best = file;
                }
            return best == null ? "<Result><value>1</value></Result>"
                : "<Result><value>0</value><version>" + ZipVersion(best) + "</version></Result>";
        }

        static string ClientPacket(XmlElement command)
        {
            string version = ComUtil.Value(command, "clientVersion", "");
            string zip = updatesDir == null ? null : Array.Find(Directory.GetFiles(updatesDir), f => ZipVersion(f)?.ToString() == version);
            if (zip == null)
                return "<Result><value>1</value></Result>";
            byte[] bytes = File.ReadAllBytes(zip);
            int from = Math.Min(int.Parse(ComUtil.Value(command, "from", "0")), bytes.Length);
            int len = Math.Min(int.Parse(ComUtil.Value(command, "maxLen", "20480")), bytes.Length - from);
            return "<Result><value>0</value><packet>" + Convert.ToBase64String(bytes, from, len) + "</packet></Result>";
        }
    }
}
