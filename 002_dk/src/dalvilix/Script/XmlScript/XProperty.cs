/*
 * Reads, and optionally writes, a property on a script value. A target that implements
 * IScriptingDataObject is handled through its own GetProperty and SetProperty. Any other target
 * goes through reflection on its runtime type, or on the target itself when it is a Type.
 * Subclasses can override how the target, name and value are obtained.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Reflection;
using System.ComponentModel.Design;
using dk.dalvilix.Script.XmlScript;

namespace dk.dalvilix.Script.XmlScript
{
	public class XProperty : XFunction
	{
		public XProperty() : base() {}
		public XProperty(object obj, object name) : base()
		{
			AddOperands(obj, name);
		}
		public XProperty(object obj, object name, object value) : this(obj,name)
		{
			AddOperands(value);
		}
		public override string getoperandname(int i)
		{
			switch (i)
			{
				case 0:  return "object";
				case 1:  return "name";
				case 2:  return "value";
			}
			return null;
		}
		protected virtual object getobject(IDictionary context)
		{
			if (Operands.Count < 1) throw new Exception("Property skal have et object som første argument");
			return this[0].Get(context);
		}
		protected virtual string getpropname(IDictionary context)
		{
			if (Operands.Count < 2) throw new Exception("Property skal have propname som andet argument");
			return (string)this[1].Get(context);
		}
		protected virtual object getval(IDictionary context)
		{
			if (Operands.Count > 2)
				return this[2].Get(context);
			return null;
		}
		/// <summary>
		/// A non-null value is written first and the property is then read back, so the result is
		/// what was stored. A null value operand means read only. For a Type target, the property
		/// is accessed with a null instance, which reaches static properties.
		/// </summary>
		protected override object getvalue(IDictionary context)
		{
			object obj = getobject(context);
			string propname = getpropname(context);
			object val = getval(context);
			if (obj is IScriptingDataObject)
			{
				IScriptingDataObject ido = obj as IScriptingDataObject;
				if (val != null)
					ido.SetProperty(propname, val);
				return ido.GetProperty(propname);
			}
			else
			{
				Type t = null;
				if (obj is Type)
				{
					t = obj as Type;
					obj = null;
				}
				else
				{
					t = obj.GetType();
				}
				if (val != null)
					t.GetProperty(propname).SetValue(obj,val,null);
				// A name that matches no public property gives a null PropertyInfo, and so a
				// NullReferenceException.
				return t.GetProperty(propname).GetValue(obj,null);
			}
		}
		protected override object setvalue(object o, IDictionary context)
		{
			object obj = getobject(context);
			string propname = getpropname(context);
			if (obj is IScriptingDataObject)
			{
				(obj as IScriptingDataObject).SetProperty(propname, o);
			}
			else
			{
				obj.GetType().GetProperty(propname).SetValue(obj,o,null);
			}
			return o;
		}
		internal override void AsString(System.CodeDom.Compiler.IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{			
			w.Write("not implementet");
		}
		protected override IEnumerable<string> GetNames()
		{
			yield return "Prop";
			yield return "Property";
			yield break;
		}
	}
}
