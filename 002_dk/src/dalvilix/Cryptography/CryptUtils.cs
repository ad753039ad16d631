using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace dk.dalvilix.Cryptography
{
	/// <summary>
	/// AES encryption of settings. A value that MagicEncrypt wrote starts with MagicMarker, so
	/// MagicDecrypt can tell it from a plain value, which it passes through unchanged.
	/// Encrypt/Decrypt (the messages between client and local server) use a key of their own,
	/// fixed in dk.dll, which both sides load; the text is base64 of IV and cipher text.
	/// </summary>
	public static class CryptUtils
	{
		public const string MagicMarker = "#MAGIC#";

		private static byte[] key;

		public static void InitCryptUtils(string passphrase)
		{
			key = Derive(passphrase);
		}

		private static byte[] Derive(string passphrase)
		{
			using(Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(passphrase, Encoding.UTF8.GetBytes("dk.dalvilix"), 1000))
			{
				return derive.GetBytes(32);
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
		private static byte[] Crypt(byte[] data, CryptAction action, byte[] withKey = null)
		{
			using(Aes aes = Aes.Create())
			{
				aes.Key = withKey ?? key;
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

		private static readonly byte[] wireKey = Derive("dk.welvelio.Communication");

		public static string Encrypt(string text)
		{
			return Convert.ToBase64String(Crypt(Encoding.UTF8.GetBytes(text), CryptAction.Encrypt, wireKey));
		}

		public static string Decrypt(string text)
		{
			return Encoding.UTF8.GetString(Crypt(Convert.FromBase64String(text), CryptAction.Decrypt, wireKey));
		}

		/// <summary>
		/// The public half of the key that signs journal system names; its private half was never
		/// kept, so no valid key can be made from anything here.
		/// </summary>
		private const string SystemNameKeyModulus = "Q8nEvYtcx6wEJ/I2h5KTFTiSXJYW/g7d4lfEffegkcX/zMZUpxXCbJh1WJmUexi/USu+dm7qSszuxu+bI/qjMF3oBIiswdHU+GnEoE1a90e8ee18CGHsVhfhm7E4sCa+RBk9ezeO5fNK33k9qTrWLYy6+d5CAf44QxXrZQ/6fUn+QUM3OdoYjS8WXU8Hwq3AyTc19wbxFl+XO/bTu2tFhCzMUpnnHhuXLoKaiUHQuu+skC0XRPcw73tO65+XvrG1j59jgFGiUV0TytNYgxt10r/eOBN15mYrHUAR60zHikw/XpU5ZpgSYpIEJ7JPdC5zvH3rnDfr5ABzn4oQoa8Ghw==";

		/// <summary>
		/// True when key is the base64 RSA signature (PKCS#1 v1.5, SHA-256) of the UTF-8 name.
		/// </summary>
		public static bool VerifySystemName(string name, string key)
		{
			try
			{
				using(RSA rsa = RSA.Create())
				{
					rsa.ImportParameters(new RSAParameters { Modulus = Convert.FromBase64String(SystemNameKeyModulus), Exponent = new byte[] { 1, 0, 1 } });
					return rsa.VerifyData(Encoding.UTF8.GetBytes(name ?? ""), Convert.FromBase64String(key ?? ""), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
				}
			}
			catch(FormatException)
			{
				return false;
			}
			catch(CryptographicException)
			{
				return false;
			}
			catch(IndexOutOfRangeException)   // Mono's answer to an empty signature
			{
				return false;
			}
		}

		/// <summary>
		/// The fields joined by line breaks, encrypted as by Encrypt.
		/// </summary>
		public static string EncryptRapportToken(string dbid, string ydernr, string initialer, string token, string sessionid, string cpr, string rapport)
		{
			return Encrypt(string.Join("\n", dbid, ydernr, initialer, token, sessionid, cpr, rapport));
		}
	}
}
