/*
 * Narrows the node relation to elements by adding a read-only XmlElement Element property.
 */
using System.Xml;

namespace dk.dalvilix.Util
{
	public interface IIsXmlElmRelated: IIsXmlNodeRelated
	{
    	XmlElement Element
	    {
	        get;
	    }
	}
}
