/*
 * Time-span literal: setval parses text with TimeSpan.Parse, and AsString and GetHardCodedOperands
 * both write Value's default string form.
 */
using System;
using System.Collections.Generic;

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
	public class XTimeSpan : XConstant<TimeSpan>
	{
		public XTimeSpan()
		{
		}

		public XTimeSpan(string value)
		{
			setval(value);
		}

		public XTimeSpan(TimeSpan val)
		{
			Value = val;
		}

		public override void setval(string val)
		{
			// Accepts forms such as "1.02:03:04", meaning one day, two hours, three minutes and
			// four seconds; unreadable text throws FormatException.
			Value = TimeSpan.Parse(val);
		}

		internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{
			w.Write("new TimeSpan('" + Value + "')");
		}

		override protected IEnumerable<object> GetHardCodedOperands()
		{
			yield return Value.ToString();
		}

	}
}
