/*
 * Reads from an XmlNode with an IDictionary context, and it also has the inherited Node property.
 */
using System.Collections;
using System.Xml;

namespace dk.dalvilix.Util
{
	public interface IXmlRead: IIsXmlNodeRelated
	{
		void Read(XmlNode node, IDictionary context);
	}
}
