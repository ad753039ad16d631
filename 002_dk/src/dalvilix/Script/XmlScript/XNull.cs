/*
 * Null literal: reading a node ignores its text and sets Val to null, so evaluation yields null,
 * and AsString writes the word null.
 */
using System.Collections.Generic;

using System.Xml;
using System.Data.SqlClient;
using System.Collections;
using System.Xml.Linq;
using System.Drawing.Drawing2D;
using dk.dalvilix.Util;
using System.Windows.Forms;

using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace dk.dalvilix.Script.XmlScript
{
	public class XNull : XConstant
	{
		protected override void internalRead(XmlNode node, IDictionary context)
		{
			setval(null);
		}
		public override void setval(string val)
		{
			Val = null;
		}

		internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{
			w.Write("null");
		}
		/// <summary>
		/// XString.XF falls back to this when it is given a null string.
		/// </summary>
		public static XElement XF() {
			return XFunc("Null");
		}
	}
}
