using System;
using System.Globalization;
using System.Xml;

namespace dk.dalvilix.Util
{
	/// <summary>
	/// Builds and reads the command XML of the client and the local server.
	/// <list type="bullet">
	/// <item>Command: root element = command name, one child element per field, its text the value.</item>
	/// <item>Value text (XmlConvert): true/false, invariant numbers, ISO 8601 date-times (round-trip
	/// kind); null is an empty element. Readers accept 1/0 for bools and give the default for a
	/// missing, empty or unreadable value.</item>
	/// <item>Record: DataRecord/TableName, DataRecord/DataElements/DataElement/{FieldName, value};
	/// the value element is IntValue (integers), DoubleValue (float, double, decimal), BoolValue,
	/// DateTimeValue or StringValue (all else); a null value is a DataElement without value element.</item>
	/// <item>Insert: &lt;Insert&gt; holding one DataRecord. Delete by key: &lt;Delete&gt; holding a
	/// DataRecord whose WhereElements hold the key's DataElement. Delete/undelete of a received
	/// record: &lt;Delete&gt;/&lt;UnDelete&gt; holding a copy of the record.</item>
	/// <item>addDataElement adds a plain field (child element), like a command field.</item>
	/// <item>On-behalf-of: attribute onbehalfof on the root, holding the ClientIdentifier; none when
	/// that is empty.</item>
	/// </list>
	/// </summary>
	public static class ComUtil
	{
		public const string OnBehalfOfAttribute = "onbehalfof";

		public static XmlDocument makeSimpleCommand(string name)
		{
			return makeSimpleCommand(name, null, null);
		}

		public static XmlDocument makeSimpleCommand(string name, string[] keys, object[] values)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.AddE(name);
			for(int i = 0; keys != null && i < keys.Length; i++)
				root.AddE(keys[i], ToText(values[i]));
			return doc;
		}

		/// <param name="removeNull">leave out the columns whose value is null</param>
		public static XmlDocument makeinsert(string table, string[] cols, object[] data, bool removeNull)
		{
			XmlDocument doc = makeSimpleCommand("Insert");
			XmlElement record = addRecord(doc.DocumentElement, table, null, null);
			for(int i = 0; i < cols.Length; i++)
				if(!removeNull || data[i] != null)
					addField(record["DataElements"], cols[i], data[i]);
			return doc;
		}

		public static XmlDocument makeSimpleDelete(string table, string col, string val)
		{
			XmlDocument doc = makeSimpleCommand("Delete");
			addField(addRecord(doc.DocumentElement, table, null, null).AddE("WhereElements"), col, val);
			return doc;
		}

		public static XmlDocument makeSimpleDelete(XmlNode dataRecord)
		{
			XmlDocument doc = makeSimpleCommand("Delete");
			doc.DocumentElement.AppendChildX(dataRecord);
			return doc;
		}

		public static XmlDocument makeSimpleUnDelete(XmlNode dataRecord)
		{
			XmlDocument doc = makeSimpleCommand("UnDelete");
			doc.DocumentElement.AppendChildX(dataRecord);
			return doc;
		}

		public static void setOnBehalfOf(XmlDocument doc, string clientIdentifier)
		{
			if(!string.IsNullOrEmpty(clientIdentifier))
				doc.DocumentElement.SetAttribute(OnBehalfOfAttribute, clientIdentifier);
		}

		public static void addDataElement(XmlNode parent, string name, string value)
		{
			parent.AddE(name, value);
		}

		public static void addParameter(XmlDocument doc, string name, object value)
		{
			doc.DocumentElement.AddE(name, ToText(value));
		}

		public static XmlElement addRecord(XmlElement parent, string table, string[] cols, object[] data)
		{
			XmlElement record = parent.AddE("DataRecord");
			record.AddE("TableName", table);
			XmlElement elements = record.AddE("DataElements");
			for(int i = 0; cols != null && i < cols.Length; i++)
				addField(elements, cols[i], data[i]);
			return record;
		}

		public static T Value<T>(XmlNode n, string name, T def, object ctx = null)
		{
			return Parse(Text(Node(n, name)), def);
		}

		/// <summary>
		/// null for a missing or empty element, def for an unreadable one.
		/// </summary>
		public static T? NullableValue<T>(XmlNode n, string name, T def) where T : struct
		{
			string text = Text(Node(n, name));
			return string.IsNullOrEmpty(text) ? (T?)null : Parse(text, def);
		}

		public static T FieldValue<T>(XmlNode record, string field, T def, object ctx = null)
		{
			return Parse(Text(FieldValueNode(record, field)), def);
		}

		public static XmlNode Node(XmlNode n, string name)
		{
			return n == null ? null : n.SelectSingleNode(name);
		}

		public static XmlElement Element(XmlNode n, string name)
		{
			return Node(n, name) as XmlElement;
		}

		/// <summary>
		/// The trimmed number; null when there is none.
		/// </summary>
		public static string NormalizeYdernr(string ydernr)
		{
			ydernr = ydernr == null ? "" : ydernr.Trim();
			return ydernr.Length == 0 ? null : ydernr;
		}

		public static void RemoveField(XmlElement record, string field)
		{
			XmlNode de = FieldNode(record, field);
			if(de != null) de.ParentNode.RemoveChild(de);
		}

		public static void setRecordValue(XmlElement record, string field, DateTime value)
		{
			SetField(record, field, value);
		}

		public static void setRecordValue(XmlElement record, string field, int value)
		{
			SetField(record, field, value);
		}

		public static void MoveDataElementToWhereElements(XmlElement record, string field)
		{
			XmlNode de = FieldNode(record, field);
			if(de == null) return;
			XmlElement where = record["WhereElements"] ?? record.AddE("WhereElements");
			where.AppendChild(de);
		}

		/// <summary>
		/// The text's value as T (string, bool, DateTime or a number, also nullable); def when the
		/// text is missing, empty or unreadable.
		/// </summary>
		internal static T Parse<T>(string text, T def)
		{
			if(string.IsNullOrEmpty(text)) return def;
			Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			try
			{
				if(t == typeof(string)) return (T)(object)text;
				if(t == typeof(bool)) return (T)(object)XmlConvert.ToBoolean(text.Trim().ToLowerInvariant());
				if(t == typeof(DateTime)) return (T)(object)XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
				return (T)Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
			}
			catch(FormatException) { return def; }
			catch(OverflowException) { return def; }
		}

		internal static string ToText(object value)
		{
			if(value == null) return "";
			if(value is bool) return XmlConvert.ToString((bool)value);
			if(value is DateTime) return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
			IFormattable f = value as IFormattable;
			return f != null ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}

		internal static XmlNode FieldValueNode(XmlNode record, string field)
		{
			XmlNode de = FieldNode(record, field);
			return de == null ? null : de.SelectSingleNode("*[local-name()!='FieldName']");
		}

		static XmlNode FieldNode(XmlNode record, string field)
		{
			return Node(record, "DataElements/DataElement[FieldName='" + field + "']");
		}

		static string Text(XmlNode n)
		{
			return n == null ? null : n.InnerText;
		}

		static void addField(XmlNode elements, string field, object value)
		{
			XmlElement de = elements.AddE("DataElement");
			de.AddE("FieldName", field);
			if(value != null) de.AddE(ValueElement(value), ToText(value));
		}

		static void SetField(XmlElement record, string field, object value)
		{
			RemoveField(record, field);
			addField(record["DataElements"] ?? record.AddE("DataElements"), field, value);
		}

		static string ValueElement(object value)
		{
			switch(Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Boolean: return "BoolValue";
				case TypeCode.DateTime: return "DateTimeValue";
				case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal: return "DoubleValue";
				case TypeCode.String: case TypeCode.Char: case TypeCode.Object: return "StringValue";
				default: return "IntValue";
			}
		}
	}
}
