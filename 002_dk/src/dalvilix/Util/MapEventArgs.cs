using System;
using System.Collections;

namespace dk.dalvilix.Util
{
	/// <summary>
	/// Event data as named values.
	/// </summary>
	public class MapEventArgs : EventArgs
	{
		public IDictionary args;

		public MapEventArgs(IDictionary args) { this.args = args; }
	}

	public static class MapEventHandler
	{
		/// <summary>
		/// A handler that calls inner with the keys and values as MapEventArgs.
		/// </summary>
		public static EventHandler create(EventHandler inner, string[] keys, object[] values)
		{
			Hashtable args = new Hashtable();
			for(int i = 0; i < keys.Length; i++) args[keys[i]] = values[i];
			return (sender, e) => inner(sender, new MapEventArgs(args));
		}
	}
}
