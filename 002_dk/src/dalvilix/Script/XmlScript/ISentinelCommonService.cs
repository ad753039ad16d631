/*
 * Common base contract that has only GetVersion, which returns a System.Version.
 */
using System;
namespace dk.dalvilix.Script.XmlScript
{
	public interface ISentinelCommonService
	{
		Version GetVersion();
	}
}
