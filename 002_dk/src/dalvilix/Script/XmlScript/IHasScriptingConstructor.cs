/*
 * Lets a type supply a New method that takes variable arguments and returns an Object.
 */
using System;
namespace dk.dalvilix.Script.XmlScript
{
	public interface IHasScriptingConstructor
	{
		Object New(params Object[] args);
	}
}
