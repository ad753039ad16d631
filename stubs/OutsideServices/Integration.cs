// Stand-in for the maker's one-time-login integration web service client, which cannot be had.
// Only what the client's script service GetOneTimeLoginUrl calls; no network: a new token per
// call, and a login URL that is the destination carrying the application name and credentials.
using System;

namespace SentinelLib.dk.dalvilix.integration.services.onetimelogin
{
	public class Integration
	{
		public string Url { get; set; }

		public string GetOnetimeLoginToken()
		{
			return Guid.NewGuid().ToString("N");
		}

		public string GetOnetimeLoginUrl(string destinationUrl, string applicationName, string credentials)
		{
			return destinationUrl + (destinationUrl.Contains("?") ? "&" : "?") + "application=" + Uri.EscapeDataString(applicationName) + "&credentials=" + Uri.EscapeDataString(credentials);
		}
	}
}
