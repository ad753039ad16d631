using System.IO;
using System.Text;
using System.Xml;

namespace dk.dalvilix.Util
{
	public static partial class XmlUtil
	{
		/// <summary>
		/// Indented XML text; the declaration, if the document has one, says UTF-8.
		/// </summary>
		public static string FormatXml(XmlDocument doc)
		{
			using(MemoryStream ms = new MemoryStream())
			{
				using(XmlWriter writer = XmlWriter.Create(ms, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false), OmitXmlDeclaration = !(doc.FirstChild is XmlDeclaration) }))
				{
					doc.Save(writer);
				}
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		/// <summary>
		/// The text at xpath as T (see ComUtil for the formats); def when it is missing, empty or
		/// unreadable.
		/// </summary>
		public static T Value<T>(this XmlNode n, string xpath, T def, object ctx = null)
		{
			return ComUtil.Parse(Value(n, xpath), def);
		}

		/// <summary>
		/// The text at xpath; null when it is missing.
		/// </summary>
		public static string Value(XmlNode n, string xpath)
		{
			XmlNode v = Node(n, xpath);
			return v == null ? null : v.InnerText;
		}

		public static XmlNode Node(XmlNode n, string xpath)
		{
			return n == null ? null : n.SelectSingleNode(xpath);
		}

		public static XmlNodeList Nodes(this XmlNode n, string xpath)
		{
			return n.SelectNodes(xpath);
		}
	}
}
