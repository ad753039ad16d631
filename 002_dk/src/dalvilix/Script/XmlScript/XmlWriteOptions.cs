using System;

namespace dk.dalvilix.Script.XmlScript
{
	/// <summary>
	/// Flags enum in which No is the empty set and MakeAttributes is the single bit 1.
	/// </summary>
	[Flags]
	public enum XmlWriteOptions
	{
		No = 0,
		MakeAttributes =1,
	}
}
