/*
 * An event node whose event name is fixed when it is constructed rather than taken from an
 * operand. Its operands therefore shift: the target is operand 0 and an optional handler is
 * operand 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;
using System.ComponentModel.Design;
using dk.dalvilix.Script.XmlScript;

namespace dk.dalvilix.Script.XmlScript
{
	public class XNamedEvent : XEvent
	{
		public string Eventname { get; private set; }
		public override string getoperandname(int i)
		{
			switch (i)
			{
				case 0:  return "object";
				case 1:  return "eventhandler";
			}
			return null;
		}		
		public XNamedEvent(string eventname) : base()
		{
			this.Eventname = eventname;
		}
		protected override string geteventname(IDictionary context)
		{
			return Eventname;
		}
		protected override Delegate geteventhandler(IDictionary context)
		{
			if (Operands.Count > 1)
				return (Delegate)this[1].Get(context);
			return null;
		}
		protected override IEnumerable<string> GetNames()
		{
			yield return "On";
			yield return "Event";
			yield return "NamedEvent";
			yield break;
		}
		/// <summary>
		/// Reports the fixed name as a name attribute, since no operand carries it.
		/// </summary>
		protected override IEnumerable<object> GetHardCodedOperands()
		{
			yield return new XAttribute("name",Eventname);
			yield break;
		}	
	}
}
