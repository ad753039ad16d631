/*
 * Icon literal carried as base64 text: setval decodes the text into a memory stream and loads the
 * Icon from it, while AsString and GetHardCodedOperands both save the icon to a stream and
 * base64-encode the bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Data.SqlClient;
using System.Collections;
using System.Drawing.Drawing2D;
using dk.dalvilix.Util;
using System.Windows.Forms;
using System.IO;

using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace dk.dalvilix.Script.XmlScript
{
	public class XIcon : XConstant<Icon>
	{
		public XIcon() { }

		public XIcon(Icon val) {
			this.Value = val;
		}

		public override void setval(string val)
		{
			// Invalid base64 throws FormatException before any icon is created.
			var mem = new MemoryStream(Convert.FromBase64String(val));
			this.Value = new Icon(mem);
		}

		internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{
			MemoryStream mem = new MemoryStream();
			Value.Save(mem);
			w.Write("ICON(" + Convert.ToBase64String(mem.ToArray()) + ")");
		}
		override protected IEnumerable<object> GetHardCodedOperands()
		{
			MemoryStream mem = new MemoryStream();
			Value.Save(mem);
			yield return Convert.ToBase64String(mem.ToArray());
		}
	}
}
