/*
 * Resolves an event on a target object by name and returns an XInstanceEvent for it, attaching a
 * handler delegate when one is supplied. Each evaluation reads the operands against the script
 * context: the target, then the event name, then an optional handler. Subclasses can change how
 * each of the three is obtained by overriding the virtual getters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using System.ComponentModel.Design;
using dk.dalvilix.Script.XmlScript;

namespace dk.dalvilix.Script.XmlScript
{
	public class XEvent : XFunction
	{
		public XEvent() : base() {}
		public XEvent(object obj, object evt, object handler = null) : base()
		{
			AddOperands(obj, evt);
			if (handler != null)
				AddOperands(handler);
		}
		public override string getoperandname(int i)
		{
			switch (i)
			{
				case 0:  return "object";
				case 1:  return "event";
				case 2:  return "eventhandler";
			}
			return null;
		}
		protected virtual object getobject(IDictionary context)
		{
			return this[0].Get(context);
		}
		protected virtual string geteventname(IDictionary context)
		{
			return (string)this[1].Get(context);
		}
		protected virtual Delegate geteventhandler(IDictionary context)
		{
			if (Operands.Count > 2)
				return (Delegate)this[2].Get(context);
			return null;
		}
		/// <summary>
		/// A new XInstanceEvent is built on every evaluation. If the name matches no event on the
		/// target, the wrapper is invalid and adding the handler does nothing.
		/// </summary>
		protected override object getvalue(IDictionary context)
		{
			XInstanceEvent xinevt = null;
			object obj = getobject(context);
			string eventname = geteventname(context);
			Delegate h = geteventhandler(context);
			xinevt = new XInstanceEvent(obj,eventname);
			if (h != null)
				xinevt = xinevt + h;
			return xinevt;
		}
		/// <summary>
		/// Attaches the assigned value, cast to Delegate, to the named event and returns the value
		/// unchanged.
		/// </summary>
		protected override object setvalue(object o, IDictionary context)
		{
			object obj = getobject(context);
			string eventname = geteventname(context);
			XInstanceEvent xinevt = new XInstanceEvent(obj,eventname) + (Delegate)o;
			return o;
		}
		internal override void AsString(System.CodeDom.Compiler.IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{			
			w.Write("not implementet");
		}
		protected override IEnumerable<string> GetNames()
		{
			yield return "On";
			yield return "Event";
			yield break;
		}
	}
}
