// Stand-in for the shared-care portal's OneTimeLogin SOAP client, which cannot be had. Only what
// the client's script service GetOneTimeLogin calls; no network: every call hands out a new token.
using System;

namespace SentinelLib.Integration.Clients.com.ibm.dk.sharedcare.portal.webservices.OneTimeLogin
{
	public class OneTimeLogin
	{
		public string Url { get; set; }

		public bool PreAuthenticate { get; set; }

		/// <summary>No request is sent, so the header goes nowhere.</summary>
		public void AddHttpHeader(string name, string value)
		{
		}

		public string GetOneTimeLogin(string healthcare_cpr, string orgid, string orgtype, string patientcpr, string patientprocess, string externalsystem, string client_ip)
		{
			return Guid.NewGuid().ToString("N");
		}
	}
}
