/*
 * Gets and sets named properties whose values are untyped Objects.
 */
using System;
namespace dk.dalvilix.Script.XmlScript
{
	public interface IScriptingDataObject
	{
		Object GetProperty(String name);
	    void SetProperty(String name, Object value);
	}
}
