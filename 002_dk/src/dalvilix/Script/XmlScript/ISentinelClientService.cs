/*
 * Client-side service contract that adds event registration and login-related calls to the common
 * version query. All of these calls take plain String parameters.
 */
using System;
namespace dk.dalvilix.Script.XmlScript
{
	public interface ISentinelClientService: ISentinelCommonService
	{
		/// <summary>
		/// Takes eight strings and returns an int, and the event time arrives as a String rather
		/// than a DateTime.
		/// </summary>
		int registrerHaendelse4(String haendelsestidspunkt, String ydernr, String initialer,
		                                               String egenlaegeydernr, String egenlaegeinitialer,
		                                               String cpr, String haendelsesKode, String haendelsesData);
		
		string GetOneTimeLogin(String service_url, String auth_user, String auth_password,
                                          String healthcare_cpr, String orgid, String orgtype,
                                          String patientcpr, String patientprocess,
                                          String externalsystem, String client_ip);
		
		String GetReportLogin(String myip_service_url, String ydernr, String initialer, String cpr, String rapport);
		
		/// <summary>
		/// Takes only a service URL and a destination URL, unlike the longer GetOneTimeLogin
		/// overload.
		/// </summary>
		string GetOneTimeLoginUrl(String service_url, String destination_url);
		
	}
}
