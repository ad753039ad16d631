using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using dk.dalvilix.Util;

namespace Sentinel.Interfaces.SQI
{
	public static partial class SQIHelper
	{
		/// <summary>
		/// The names of the reports the direct-link service offers the caller, one per line of its answer.
		/// </summary>
		public static List<string> GetDalviLixRapportListe(string dbid, string ydernr, string initialer, string cpr)
		{
			using (WebClient wc = new WebClient())
			{
				wc.Encoding = System.Text.Encoding.UTF8;
				string liste = wc.DownloadString(DivUtil.DalviLixRapportUrl(dbid, ydernr, initialer, cpr, ""));
				return liste.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).Where(n => n != "").ToList();
			}
		}
	}
}
