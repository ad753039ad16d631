namespace dk.welvelio.Property
{
	/// <summary>
	/// Members number from zero in declaration order, so reordering changes their values.
	/// </summary>
	public enum RegPropOptions
	{
		preferDefault,
		prefer64bit,
		prefer32bit,
	}
}
