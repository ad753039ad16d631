using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace dk.dalvilix.Util
{
	/// <summary>
	/// Command text as base64 of its gzipped UTF-8 bytes. Text shorter than the threshold stays
	/// plain; plain XML (first non-blank character '&lt;', which base64 never has) is passed through
	/// by FromZippedBase64Command.
	/// </summary>
	public static class Zip
	{
		public static string ToZippedBase64Command(string xml, int threshold)
		{
			if(xml.Length < threshold) return xml;
			using(MemoryStream ms = new MemoryStream())
			{
				using(GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(xml);
					gz.Write(bytes, 0, bytes.Length);
				}
				return Convert.ToBase64String(ms.ToArray());
			}
		}

		public static string FromZippedBase64Command(string s)
		{
			if(s.TrimStart().StartsWith("<")) return s;
			using(GZipStream gz = new GZipStream(new MemoryStream(Convert.FromBase64String(s)), CompressionMode.Decompress))
			using(StreamReader reader = new StreamReader(gz, Encoding.UTF8))
				return reader.ReadToEnd();
		}
	}
}
