using System;
using System.Collections.Specialized;
using System.Linq;
using dk.dalvilix.Cryptography;

namespace DALVILIX.Common.UrlCrypt
{
	/// <summary>
	/// Credentials carried in a URL: text encrypted as by CryptUtils.Encrypt, written as URL-safe
	/// base64 ('-' and '_' for '+' and '/', no '=' padding), so it needs no escaping in a query.
	/// </summary>
	public static class UrlCrypt
	{
		public static string Encrypt(string text)
		{
			return CryptUtils.Encrypt(text).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		/// <summary>
		/// name=value pairs joined by '&amp;', names and values escaped.
		/// </summary>
		public static string ToQueryParams(NameValueCollection values)
		{
			return string.Join("&", values.AllKeys.Select(k => Uri.EscapeDataString(k) + "=" + Uri.EscapeDataString(values[k] ?? "")));
		}
	}
}
