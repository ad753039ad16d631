/*
 * Integer literal: setval parses the text with int.Parse, and AsString writes the number in its
 * default string form.
 */
using System.Collections.Generic;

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
	public class XInteger : XConstant<int>
	{
		public XInteger()
		{
		}

		public XInteger(string value)
		{
			setval(value);
		}
		public XInteger(int val)
		{
			Value = val;
		}

		public override void setval(string val)
		{
			// int.Parse throws FormatException on text like "1.5" and OverflowException beyond the
			// Int32 range, e.g. "3000000000".
			Value = int.Parse(val);
		}

		internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{
			w.Write(Value.ToString());
		}
		private static XElement XF(int value)
		{
			return XFunc("Integer", value);
		}

	}
}
