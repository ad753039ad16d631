/*
 * A property node whose property name is fixed when it is constructed. Operand 0 is the target and
 * the optional operand 1 is the value to assign.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;
using System.ComponentModel.Design;
using dk.dalvilix.Script.XmlScript;

namespace dk.dalvilix.Script.XmlScript
{
	public class XNamedProp : XProperty
	{
		public override string getoperandname(int i)
		{
			switch (i)
			{
				case 0:  return "object";
				case 1:  return "value";
			}
			return null;
		}
		bool legalname;
		public string Propname { get; private set; }
		public XNamedProp(string propname, bool legalname = true) : base()
		{
			this.legalname = legalname;
			this.Propname = propname;
		}
		protected override string getpropname(IDictionary context)
		{
			return Propname;
		}
		protected override object getval(IDictionary context)
		{
			if (Operands.Count > 1)
				return this[1].Get(context);
			return null;
		}	
		/// <summary>
		/// With legalname set, the property name itself is the first name and no attribute is
		/// given. Otherwise the node is named Prop and the name is carried as a name attribute.
		/// </summary>
		protected override IEnumerable<string> GetNames()
		{
			yield return !legalname ? "Prop" : Propname;
			yield return "NamedProperty";
			yield break;
		}
		protected override IEnumerable<object> GetHardCodedOperands()
		{
			if (legalname) yield break;
			yield return new XAttribute("name",Propname);
			yield break;
		}
	}
}
