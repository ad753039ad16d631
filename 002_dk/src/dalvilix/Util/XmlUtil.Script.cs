using System.Collections;
using System.Xml;
using dk.dalvilix.Script.XmlScript;

namespace dk.dalvilix.Util
{
	public static partial class XmlUtil
	{
		/// <summary>
		/// Runs the child elements of script as statements against ctx and gives the last one's value.
		/// </summary>
		public static object ScriptValue(XmlElement script, IDictionary ctx)
		{
			XStmts stmts = new XStmts();
			stmts.Read(script, ctx);
			return stmts.Get(ctx);
		}

		/// <summary>
		/// Each child element of source becomes an entry: its name is the key, its text the value
		/// (a string). A null source adds nothing.
		/// </summary>
		public static void ReadDictionary(IDictionary target, XmlElement source)
		{
			if (source == null)
				return;
			foreach (XmlNode n in source.ChildNodes)
				if (n is XmlElement)
					target[n.LocalName] = n.InnerText;
		}
	}
}
