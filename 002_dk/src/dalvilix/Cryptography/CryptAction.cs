/*
 * Names two crypt directions with values 1 and 2, so zero stays unnamed.
 */
namespace dk.dalvilix.Cryptography
{
	public enum CryptAction
	{
		Encrypt=1,
		Decrypt=2
	}
}
