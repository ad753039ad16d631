/*
 * Lets an object be called by function name with variable Object arguments.
 */
using System;
namespace dk.dalvilix.Script.XmlScript
{
	public interface IScriptingCallableObject
	{
		Object Call(String functionname, params Object[] args);
	}
}
