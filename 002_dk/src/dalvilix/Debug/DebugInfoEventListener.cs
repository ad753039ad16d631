/*
 * Callback signature that carries a severity, the source object, the method, state, description,
 * context, an exception and a result.
 */
using System;

namespace dk.dalvilix.Debug
{
	public delegate void DebugInfoEventListener(DebugInfo.Severity severity, Object o, String method, String state, String description, Object context, Exception e, Object result);
}
