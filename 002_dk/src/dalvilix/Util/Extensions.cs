using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace dk.dalvilix.Util
{
	public static class Extensions
	{
		public static bool IsNullOrWhitespace(this String s)
		{
			if (String.IsNullOrEmpty(s)) return true;
			// Trim removes all leading and trailing white space, so a string of only spaces, tabs
			// or newlines counts as empty.
			if (s.Trim().Length == 0) return true;
			return false;
		}

		public static XmlElement RenameElement(this XmlElement e, string newName)
		{
			// The new element is created without a namespace, so a prefixed or namespaced e loses
			// its namespace here.
			XmlElement renamed = e.OwnerDocument.CreateElement(newName);

			// Each AppendChild moves the current FirstChild out of e, so the loop ends once e is
			// empty; the children are moved, not copied, and keep their order.
			while (e.HasChildNodes)
				renamed.AppendChild(e.FirstChild);

			XmlAttributeCollection src = e.Attributes;
			// Appending an attribute that already belongs to an element removes it from src, so
			// index 0 always points at the next remaining attribute and Count shrinks to zero.
			while (src.Count > 0)
				renamed.Attributes.Append(src[0]);

			// Needs e to have a parent; the renamed element takes e's position, and e stays behind
			// empty and detached.
			e.ParentNode.ReplaceChild(renamed, e);
			return renamed;
		}

		#region -------------------- append --------------------

		/// <summary>
		/// x: cross document!<br/>
		/// make sure, that the child is correctly integrated into the parent's document.
		/// </summary>
		/// <returns>the <paramref name="child"/> or corresponding cross document copy </returns>
		public static XmlNode AppendChildX(this XmlNode parent, XmlNode child)
		{
			child = EnsureXmlNodeOwnerX(parent, child);
			return parent.AppendChild(child);
		}

		/// <returns>the <paramref name="child"/> or corresponding cross document copy </returns>
		public static XmlElement AppendElementX(this XmlElement parent, XmlElement child)
		{
			return AppendChildX(parent, child) as XmlElement;
		}

		/// <summary>
		/// similar to <see cref="XmlNode.AppendChild"/> but appends an XmlElement instead of generic XmlNode.
		/// <note>x: cross document!</note>
		/// </summary>
		/// <returns>the <paramref name="child"/> or corresponding cross document copy </returns>
		public static XmlElement AppendElementX(this XmlDocument parent, XmlElement child)
		{
			return AppendChildX(parent, child) as XmlElement;
		}

		#endregion -------------------- append --------------------

		#region -------------------- xmlwriter add --------------------

		/// <summary>
		/// just a shorthand for <see cref="AppendChildX"/>
		/// <note>x: cross document!</note>
		/// </summary>
		/// <returns>the <paramref name="child"/> or corresponding cross document copy </returns>
		public static XmlNode Add(this XmlNode parent, XmlNode child)
		{
			return parent.AppendChildX(child);
		}

		/// <summary>
		/// just a shorthand for <see cref="AppendElementX(XmlElement, XmlElement)"/>
		/// <note>x: cross document!</note>
		/// </summary>
		/// <returns>the <paramref name="child"/> or corresponding cross document copy </returns>
		public static XmlElement AddE(this XmlNode parent, XmlElement child)
		{
			return parent.Add(child) as XmlElement;
		}

		/// <summary>
		/// just a shorthand for creating and appending an element; use <see cref="AddE(System.Xml.XmlNode,System.Xml.XmlElement)"/> to add existing elements.
		/// </summary>
		/// <note>x: cross document!</note>
		/// <returns>the created element</returns>
		public static XmlElement AddE(this XmlNode parent, string name)
		{
			return parent.AddE(name, null, null);
		}

		/// <summary>
		/// just a shorthand for creating and appending an element; use <see cref="AddE(System.Xml.XmlNode,System.Xml.XmlElement)"/> to add existing elements.
		/// </summary>
		/// <note>x: cross document!</note>
		/// <returns>the created element</returns>
		public static XmlElement AddE(this XmlNode parent, string name, string value)
		{
			return parent.AddE(name, null, value);
		}


		/// <summary>
		/// just a shorthand for creating and appending an element; use <see cref="AddE(System.Xml.XmlNode,System.Xml.XmlElement)"/> to add existing elements.
		/// </summary>
		/// <note>x: cross document!</note>
		/// <returns>the created element</returns>
		public static XmlElement AddE(this XmlNode parent, string name, string ns, string value)
		{
			var doc = parent.GetOwnerDocumentX();

			// CreateElement(name) takes no namespace, so a null ns creates an element without one
			// rather than passing null on.
			XmlElement elm = ns == null ? doc.CreateElement(name) : doc.CreateElement(name,ns);

			// Mono gives an element an empty text child for InnerText = null, so null is not set.
			if (elm != null && value != null)
				elm.InnerText = value;

			// The element comes from the parent's own document, so a plain AppendChild is enough
			// and no import is needed.
			parent.AppendChild(elm);
			return elm;
		}

		/// <summary>
		/// just a shorthand for<code>n.ParentNode</code>
		/// </summary>
		public static XmlNode P(this XmlNode n)
		{
			return n.ParentNode;
		}
		/// <summary>
		/// just a shorthand for<code>n.ParentNode as XmlElement</code>
		/// </summary>
		public static XmlElement PE(this XmlNode n)
		{
			return n.P() as XmlElement;
		}

		/// <summary>
		/// just a shorthand for<code>n.ParentNode as XmlDocument</code>
		/// </summary>
		public static XmlDocument PD(this XmlNode n)
		{
			return n.P() as XmlDocument;
		}

		/// <summary>
		/// just a shorthand for <see cref="GetOwnerDocumentX"/>
		/// </summary>
		public static XmlDocument D(this XmlNode n)
		{
			return n.GetOwnerDocumentX();
		}

		#endregion -------------------- xmlwriter --------------------

		#region -------------------- miscellaneous --------------------

		/// <summary>
		/// if necessary this creates a new copy <paramref name="child"/> for the parent's XmlDocument context
		/// </summary>
		/// <returns><paramref name="child"/> or Copy, whereas copy created with owner == <paramref name="parent"/>'s document</returns>
		public static XmlNode EnsureXmlNodeOwnerX(this XmlNode parent, XmlNode child)
		{
			XmlDocument parentDocument = parent.GetOwnerDocumentX();
			XmlDocument childDocument = child.GetOwnerDocumentX();

			// Nodes from another document cannot be appended directly; ImportNode makes a deep
			// copy owned by the parent's document, and the original child stays untouched in its
			// own document.
			if (parentDocument != childDocument)
				child = parentDocument.ImportNode(child, true);
			return child;
		}

		/// <summary>
		/// need for docs that are not associated with owner documents,
		/// since the XmlNode.OwnerDocument returns always null for those
		/// </summary>
		private static XmlDocument GetOwnerDocumentX(this XmlNode node)
		{
			// A document's OwnerDocument is null, so a document has to be treated as its own
			// owner, or cross-document checks would compare against null.
			return (node is XmlDocument) ? (XmlDocument)node : node.OwnerDocument;
		}

		/// <summary>
		/// wraps the XmlNode in a new XmlDocument if needed
		/// </summary>
		public static XmlDocument AsXmlDocumentX(this XmlNode node)
		{
			XmlDocument doc = null;

			if (node is XmlDocument)
				doc = (XmlDocument)node;
			else
			{
				doc = new XmlDocument();
				// The node is imported into the new document, so the returned document holds a
				// copy; the node passed in is not moved.
				doc.AppendChildX(node);
			}
			return doc;
		}

		/// <summary>
		/// <code>XmlNode.AsXmlDocument().Save(fileName)</code>
		/// allows to save xml nodes that are not inside a document
		/// </summary>
		/// <param name="node">the node for fileName</param>
		/// <param name="fileName">file to safe</param>
		public static void SaveX(this XmlNode node, string fileName)
		{
			// Saving a node that is not a document writes a copy wrapped in a fresh document.
			node.AsXmlDocumentX().Save(fileName);
		}

		public static XElement Elm(this XElement parent, XName name)
		{
			return parent.Elms(name).FirstOrDefault();
		}

		public static XElement Elm(this IEnumerable<XElement> parents, XName name)
		{
			return parents.Elms(name).FirstOrDefault();
		}

		public static XElement LElm(this XElement parent, string localname)
		{
			return parent.LElms(localname).FirstOrDefault();
		}

		public static IEnumerable<XElement> Elms(this XElement parent, XName name)
		{
			// A null parent yields an empty sequence, so chained Elm/Elms calls on a missing
			// element return null instead of throwing.
			if (parent != null)
				foreach (var le in parent.Elements(name))
					yield return le;
		}

		public static IEnumerable<XElement> Elms(this IEnumerable<XElement> parents, XName name)
		{
			foreach (var parent in parents)
				foreach (var elm in parent.Elms(name))
					yield return elm;
		}

		public static IEnumerable<XElement> Elms(this XElement parent, params XName[] names)
		{
			// Results are grouped by name in the order of names, not in document order; an element
			// matching two given names is returned twice.
			foreach (XName name in names)
				foreach (var elm in parent.Elms(name))
					yield return elm;
		}

		public static IEnumerable<XElement> Elms(this IEnumerable<XElement> parents, params XName[] names)
		{
			foreach (var parent in parents)
				foreach (XName name in names)
					foreach (var elm in parent.Elms(name))
						yield return elm;
		}


		public static IEnumerable<XElement> LElms(this XElement parent, string localname)
		{
			if (parent != null)
				foreach (var le in parent.Elements())
				{
					// Matches on local name only, so elements with this name in any namespace are
					// returned.
					if (le.Name.LocalName.Equals(localname))
						yield return le;
				}
		}

		public static IEnumerable<XElement> LElms(this IEnumerable<XElement> parents, string localname)
		{
			foreach (var parent in parents)
				foreach (var elm in parent.LElms(localname))
					yield return elm;
		}

		public static XDocument AsXDocument(this XmlDocument doc)
		{
			XDocument xdoc = new XDocument();

			// The writer has to be disposed before Root is read, or the written content may not
			// have been flushed into xdoc yet.
			using (var writer = xdoc.CreateWriter())
				doc.WriteTo(writer);
			return xdoc;
		}

		public static XElement AsXElement(this XmlElement elm)
		{
			XDocument xdoc = new XDocument();

			using (var writer = xdoc.CreateWriter())
				elm.WriteTo(writer);
			// Root is a new element inside xdoc, not linked to elm; changes to one do not show in
			// the other.
			return xdoc.Root;
		}

		public static XmlDocument AsXmlDocument(this XDocument xdoc)
		{
			using (var reader = xdoc.CreateReader())
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(reader);
				return doc;
			}
		}

		public static XmlElement AsXmlElement(this XElement xelm)
		{
			using (var reader = xelm.CreateReader())
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(reader);
				// The returned element belongs to a new document of its own, so it has to be
				// imported before being added to another document.
				return doc.DocumentElement;
			}
		}

		/// <summary>
		/// just a null save add
		/// </summary>
		/// <param name="xelm">the element to add the child to</param>
		/// <param name="child">child to be added if not null</param>
		/// <returns>returns the child</returns>
		public static XElement AddIfNotNull(this XElement xelm, XElement child)
		{
			if (child != null)
				xelm.Add(child);

			return child;
		}

		public static HashSet<T> ToHashSet<T>(this IEnumerable<T> ts, IEqualityComparer<T> comparer = null)
		{
			HashSet<T> hashSet = comparer == null ? new HashSet<T>() : new HashSet<T>(comparer);

			foreach (var t in ts)
			{
				// HashSet.Add would ignore a duplicate too; the first occurrence under the comparer
				// is kept.
				if (!hashSet.Contains(t))
					hashSet.Add(t);
			}
			return hashSet;
		}


		#endregion -------------------- miscellaneous --------------------
	}
}
