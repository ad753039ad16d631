using System;
using System.Diagnostics;
using System.Net;
using dk.dalvilix.Cryptography;
using dk.welvelio.Property;
using Sentinel;

namespace dk.dalvilix.Util
{
	public static class DivUtil
	{
		/// <summary>
		/// The enum member named by value, or def when value names none.
		/// </summary>
		public static T EnumParse<T>(string value, T def, bool ignoreCase) where T : struct
		{
			T result;
			return Enum.TryParse(value, ignoreCase, out result) ? result : def;
		}

		/// <summary>
		/// Accepts both ',' and '.' as the decimal separator, whatever the current culture.
		/// </summary>
		public static float FloatParse(this string s)
		{
			return float.Parse(s.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Major.Minor.Build of the program (the entry assembly), not of dk.dll.
		/// </summary>
		public static Version getAssembly3Version()
		{
			Version v = (System.Reflection.Assembly.GetEntryAssembly() ?? System.Reflection.Assembly.GetExecutingAssembly()).GetName().Version;
			return new Version(v.Major, v.Minor, Math.Max(0, v.Build));
		}

		/// <summary>
		/// Settings that replace the address sets' SessionIdServiceUrl and Direkte_linkServiceUrl.
		/// </summary>
		public const string SessionIdServiceUrlPropName = "SessionIdServiceUrl";
		public const string Direkte_linkServiceUrlPropName = "Direkte_linkServiceUrl";

		/// <summary>
		/// A new session id from the session id service, as plain text.
		/// </summary>
		public static string GetSessionsId()
		{
			using(WebClient wc = new WebClient())
			{
				return wc.DownloadString(Props.GetAddress_ResetIfRequired(Constants.Address, SessionIdServiceUrlPropName, a => a.SessionIdServiceUrl));
			}
		}

		/// <summary>
		/// Opens the report in the browser through the direct-link service.
		/// </summary>
		public static void OpenDalviLixRapport(string dbid, string ydernr, string initialer, string cpr, string rapportNavn)
		{
			Process.Start(DalviLixRapportUrl(dbid, ydernr, initialer, cpr, rapportNavn));
		}

		/// <summary>
		/// The direct link: the caller's details, a fresh session id and the report name in one
		/// rapport token. With no report name the service answers with the report list.
		/// </summary>
		internal static string DalviLixRapportUrl(string dbid, string ydernr, string initialer, string cpr, string rapportNavn)
		{
			string token = CryptUtils.EncryptRapportToken(dbid, ydernr, initialer, "", GetSessionsId().Trim(), cpr, rapportNavn ?? "");
			return Props.GetAddress_ResetIfRequired(Constants.Address, Direkte_linkServiceUrlPropName, a => a.Direkte_linkServiceUrl) + "?token=" + Uri.EscapeDataString(token);
		}
	}
}
