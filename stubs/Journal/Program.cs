// Stand-in for the practice's journal (EHR) system, which is not part of this repository: calls one
// member of the client's JournalInterface (dk.dll's ISentinelInterfaceInternal) over HTTP remoting
// at http://127.0.0.1:<port>/SentinelClient/JournalInterface and prints what it returns.
// Usage: Journal.exe [-port 9050] <member> <argument>...
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using Sentinel;

namespace Journal
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 9050;
            if (args.Length > 1 && args[0] == "-port")
            {
                port = int.Parse(args[1]);
                args = args.Skip(2).ToArray();
            }
            MethodInfo member = typeof(ISentinelInterfaceInternal).GetMethods()
                .FirstOrDefault(m => args.Length > 0 && m.Name == args[0] && m.GetParameters().Length == args.Length - 1);
            if (member == null)
            {
                Console.WriteLine("Journal.exe [-port N] <member> <argument>...; members:");
                foreach (MethodInfo m in typeof(ISentinelInterfaceInternal).GetMethods())
                    Console.WriteLine("  " + m.Name + " " + string.Join(" ", m.GetParameters().Select(p => p.Name)));
                return 2;
            }
            object[] values = member.GetParameters()
                .Select((p, i) => Convert.ChangeType(args[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            ChannelServices.RegisterChannel(new HttpClientChannel(), false);
            object journal = Activator.GetObject(typeof(ISentinelInterfaceInternal), "http://127.0.0.1:" + port + "/SentinelClient/JournalInterface");
            Console.WriteLine(member.Invoke(journal, values));
            return 0;
        }
    }
}
