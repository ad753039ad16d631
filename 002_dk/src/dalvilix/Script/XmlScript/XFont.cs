/*
 * Font literal described by a comma-separated spec of family, size, style and unit. setval builds
 * the Font from that spec, and GetHardCodedOperands writes the same four fields back in that
 * order.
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
	public class XFont : XConstant<Font>
	{
		public XFont() {
		}
		public XFont(string value)
		{
			setval(value);
		}

		public XFont(Font val) {
			this.Value = val;
		}

		/// <summary>
		/// Missing trailing fields fall back to size 16, Regular style and Point units, so "Arial"
		/// gives Arial 16pt Regular; style and unit go through Enum.Parse, which throws on names it
		/// does not know.
		/// </summary>
		public override void setval(string val)
		{
			var parts = val.Split(',');
			string family = parts[0];
			float size = parts.Length > 1 ? DivUtil.FloatParse(parts[1]) : 16;
			FontStyle style = parts.Length > 2 ? (FontStyle)Enum.Parse(typeof(FontStyle), parts[2]) : FontStyle.Regular;
			GraphicsUnit unit = parts.Length > 3 ? (GraphicsUnit)Enum.Parse(typeof(GraphicsUnit), parts[3]) : GraphicsUnit.Point;

			Value = new Font(family, size, style, unit);
		}

		internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{
			// Embeds the first hard-coded operand, so both outputs share one spec format.
			w.Write("new Font('" + System.Linq.Enumerable.First(GetHardCodedOperands()) + "')");
		}

		override protected IEnumerable<object> GetHardCodedOperands()
		{
			yield return Value.FontFamily.Name + "," + Value.SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Value.Style + "," + Value.Unit;
		}
	}
}
