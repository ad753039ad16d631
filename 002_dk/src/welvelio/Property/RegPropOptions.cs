/*
 * Three preference options, default, 64-bit or 32-bit, with preferDefault at value 0.
 */
namespace dk.welvelio.Property
{
	public enum RegPropOptions
	{
		preferDefault,
		prefer64bit,
		prefer32bit,
	}
}
