/*
 * Server-side contract that joins the version query and SQL operations with sign-up checks and
 * changes, running an XmlNode script on a client from an IDictionary context, and synchronization.
 */
using System;
using System.Collections;
using System.Xml;

namespace dk.dalvilix.Script.XmlScript
{
	public interface ISentinelServerService: ISentinelCommonService, ISentinelSqlService
	{
		bool IsSignedUp(String ydernr, String initialer, String projectname);
		Boolean ChangeSignUp(String ydernr, String initialer, String projectName, Boolean tilmeld);
		
		object RunOnClient(IDictionary initialClientContext, XmlNode script);
		Version GetClientVersion();
		
		void SynchronizeWithCentralServer(Boolean onlydata);
		
	}
}
