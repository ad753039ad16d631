using System;

namespace dk.dalvilix.GUI
{
	/// <summary>
	/// Returns Object, so callers must cast the result; value types arrive boxed.
	/// </summary>
	public delegate Object ThreadCommandDelegate();
}
