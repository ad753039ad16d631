// Stand-in for the maker's internal web service that tells whether a practice has signed the
// newest data-processing agreement, which cannot be had. No network: the answer per ydernr is read
// from Databehandleraftaler.txt beside the assembly ("ydernr true|false" per line); a ydernr not
// listed gives null (unknown).
using System;
using System.IO;
using System.Linq;

namespace DALVILIX.Common.Services
{
	public static class InternalServices
	{
		public static bool? ExternYdernr2Databehandleraftaler(string ydernr, bool unused)
		{
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Databehandleraftaler.txt");
			string[] line = File.ReadAllLines(file).Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).FirstOrDefault(f => f.Length == 2 && f[0] == ydernr);
			return line == null ? (bool?)null : bool.Parse(line[1]);
		}
	}
}
