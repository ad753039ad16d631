using System;

namespace dk.dalvilix.Debug
{
	/// <summary>
	/// Every subscriber must match this full signature; adding a parameter breaks all listeners.
	/// </summary>
	public delegate void DebugInfoEventListener(DebugInfo.Severity severity, Object o, String method, String state, String description, Object context, Exception e, Object result);
}
