/*
 * Color literal for scripts: setval reads either a color name or comma-separated numbers into
 * Value, and ToString writes a name or A,R,G,B text back, which is also what GetHardCodedOperands
 * yields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.Data.SqlClient;
using System.Collections;
using System.Drawing.Drawing2D;
using dk.dalvilix.Util;
using System.Windows.Forms;

using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace dk.dalvilix.Script.XmlScript
{
	public class XColor : XConstant<Color>
	{
		public XColor() { 
		}
		public XColor(string value)
		{
			setval(value);
		}
		public XColor(Color val) {
			this.Value = val;
		}

		/// <summary>
		/// The number of parts picks the form: "Red" goes to FromName, "128,255,0,0" to FromArgb
		/// with alpha first, and "255,0,0" to an opaque RGB color; parts beyond four are ignored,
		/// and two parts match no branch, so Value keeps what it had.
		/// </summary>
		public override void setval(string val)
		{
			var parts = val.Split(',');
			if (parts.Length == 1)
			{
				Value = Color.FromName(parts[0]);
			}
			else if (parts.Length > 3)
			{
				var a = int.Parse(parts[0]);
				var r = int.Parse(parts[1]);
				var g = int.Parse(parts[2]);
				var b = int.Parse(parts[3]);
				Value = Color.FromArgb(a, r, g, b);
			}
			else if (parts.Length == 3)
			{
				var r = int.Parse(parts[0]);
				var g = int.Parse(parts[1]);
				var b = int.Parse(parts[2]);
				Value = Color.FromArgb(r, g, b);
			}
		}

		internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{
			w.Write("new Color(" + Val + ")");
		}

		/// <summary>
		/// Unnamed colors print as four numbers, e.g. alpha 128 with red 255 gives "128,255,0,0",
		/// which the four-part branch of setval reads back.
		/// </summary>
		public override string ToString()
		{
			var c = Value;
			if (c.IsNamedColor)
			{
				return c.Name;
			}
			return c.A + "," + c.R + "," + c.G + "," + c.B;
		}

		override protected IEnumerable<object> GetHardCodedOperands()
		{
			yield return ToString();
		}

	}
}
