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
	}
}
