using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace dk.dalvilix.Cryptography
{
	/// <summary>
	/// AES encryption of settings. A value that MagicEncrypt wrote starts with MagicMarker, so
	/// MagicDecrypt can tell it from a plain value, which it passes through unchanged.
	/// </summary>
	public static class CryptUtils
	{
		public const string MagicMarker = "#MAGIC#";

		private static byte[] key;

		public static void InitCryptUtils(string passphrase)
		{
			using(Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(passphrase, Encoding.UTF8.GetBytes("dk.dalvilix"), 1000))
			{
				key = derive.GetBytes(32);
			}
		}

		public static string MagicEncrypt(string value)
		{
			return MagicMarker + Convert.ToBase64String(Crypt(Encoding.UTF8.GetBytes(value), CryptAction.Encrypt));
		}

		public static string MagicDecrypt(string value)
		{
			if(value == null || !value.StartsWith(MagicMarker, StringComparison.Ordinal))
				return value;
			return Encoding.UTF8.GetString(Crypt(Convert.FromBase64String(value.Substring(MagicMarker.Length)), CryptAction.Decrypt));
		}

		/// <summary>
		/// Encrypting puts a random IV in front of the cipher text; decrypting reads it from there.
		/// </summary>
		private static byte[] Crypt(byte[] data, CryptAction action)
		{
			using(Aes aes = Aes.Create())
			{
				aes.Key = key;
				if(action == CryptAction.Encrypt)
				{
					aes.GenerateIV();
					using(MemoryStream ms = new MemoryStream())
					{
						ms.Write(aes.IV, 0, aes.IV.Length);
						using(CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
						{
							cs.Write(data, 0, data.Length);
						}
						return ms.ToArray();
					}
				}
				byte[] iv = new byte[aes.BlockSize / 8];
				Array.Copy(data, iv, iv.Length);
				aes.IV = iv;
				return aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
			}
		}

		/// <summary>
		/// Script Encrypt/Decrypt: AES over the InitCryptUtils key, as Base64 text.
		/// </summary>
		public static string DALVILIX_AES_encrypt(string value)
		{
			return Convert.ToBase64String(Crypt(Encoding.UTF8.GetBytes(value), CryptAction.Encrypt));
		}

		public static string DALVILIX_AES_decrypt(string value)
		{
			return Encoding.UTF8.GetString(Crypt(Convert.FromBase64String(value), CryptAction.Decrypt));
		}
	}
}
