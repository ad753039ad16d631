/*
 * Context that is both an IDictionary and an IServiceProvider, and it also offers a generic
 * GetService<T>.
 */
using System;
using System.Collections;

namespace dk.dalvilix.Script.XmlScript
{
	public interface IContext : IDictionary, IServiceProvider
	{
		T GetService<T>();
	}
}
