/*
 * Wraps a node's DataRecord children; Create builds the list once, so Count and enumeration
 * reflect the node at that moment.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace dk.dalvilix.Popup
{
	/// <summary>
	/// The DataRecord children of a DataRecords element (shape in ComUtil).
	/// </summary>
	public class DataRecords : IEnumerable<DataRecord>
	{
		List<DataRecord> records;

		public static DataRecords Create(XmlNode dataRecords, IDictionary ctx)
		{
			// A null node gives an empty collection; the relative path matches only direct
			// DataRecord children, in document order.
			IEnumerable<XmlNode> nodes = dataRecords == null ? Enumerable.Empty<XmlNode>() : dataRecords.SelectNodes("DataRecord").Cast<XmlNode>();
			return new DataRecords { records = nodes.Select(n => new DataRecord(n)).ToList() };
		}

		public int Count { get { return records.Count; } }

		public IEnumerator<DataRecord> GetEnumerator() { return records.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
