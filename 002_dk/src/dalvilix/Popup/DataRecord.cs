using System;
using System.Xml;
using dk.dalvilix.Util;

namespace dk.dalvilix.Popup
{
	/// <summary>
	/// One DataRecord element; getData reads a field by its FieldName.
	/// </summary>
	public class DataRecord
	{
		public DataRecord(XmlNode node) { Node = node; }

		public XmlNode Node { get; private set; }

		public DataValue getData(string fieldName)
		{
			return new DataValue(ComUtil.FieldValue(Node, fieldName, ""));
		}
	}

	/// <summary>
	/// A field's value; a missing field gives "", 0 and false.
	/// </summary>
	public class DataValue
	{
		readonly string text;

		public DataValue(string text) { this.text = text; }

		public string getasstring() { return text; }

		/// <summary>
		/// A date-time value in format; any other value as it is.
		/// </summary>
		public string getasstring(string format)
		{
			DateTime? d = ComUtil.Parse<DateTime?>(text, null);
			return d.HasValue ? d.Value.ToString(format) : text;
		}

		public string asstring { get { return text; } }
		public int asint { get { return ComUtil.Parse(text, 0); } }
		public bool asbool { get { return ComUtil.Parse(text, false); } }
	}
}
