/*
 * Signature for a command that takes an XmlNode and returns an Object.
 */
using System;
using System.Xml;

namespace dk.dalvilix.GUI
{
	public delegate Object XmlThreadDelegate(XmlNode node);
}
