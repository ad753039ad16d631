/*
 * Date-time literal: setval parses text with DateTime.Parse, and AsString writes a script Date
 * constructor call built from the value's parts.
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
	public class XDateTime : XConstant<DateTime>
	{
		public XDateTime()
		{
		}

		public XDateTime(string value)
		{
			setval(value);
		}

		public XDateTime(DateTime val)
		{
			Value = val;
		}

		/// <summary>
		/// DateTime.Parse uses the thread's current culture, so a form like "03/05/2020" can read
		/// as March or May; text it cannot read throws FormatException.
		/// </summary>
		public override void setval(string val)
		{
			Val = DateTime.Parse(val);
		}

		internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{
			var val = (DateTime)Val;
			// The format string fills in numbers, e.g. 2020-03-05 14:07:09.123 becomes new
			// Date(2020,2,5,14,7,9,123); the month is shifted to a zero-based month.
			w.Write(string.Format(jsCreateDateFormat, val.Year, val.Month - 1, val.Day, val.Hour, val.Minute, val.Second, val.Millisecond));
		}

		static string jsCreateDateFormat = "new Date({0},{1},{2},{3},{4},{5},{6})";
	}
}
