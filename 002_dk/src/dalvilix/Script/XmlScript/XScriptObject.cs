/*
 * Evaluating an XScriptObject creates a fresh XRuntimeObject each time. Its operand statements run
 * in a new SubContext built from the caller's context. That SubContext serves as the object's
 * storage: its properties are locals there, this is bound to the object, and calls are resolved
 * there through XDefFunction.DoCall.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.ComponentModel.Design;
using dk.dalvilix.Script.XmlScript;

namespace dk.dalvilix.Script.XmlScript
{
	public class XScriptObject : XFunction
	{
		public override string getoperandname(int i)
		{
			return null;
		}
		
		public XScriptObject() : base() {}
		public XScriptObject(params object[] init) : base()
		{
			AddOperands(init);
		}
		protected override IEnumerable<string> GetNames()
		{
			yield return "Object";
			yield break;
		}
		protected override object getvalue(IDictionary context)
		{
			// Every operand must be an XFunction; the cast happens while the constructor runs the
			// statements.
			return new XRuntimeObject(context,Operands.Cast<XFunction>());
		}
		protected override object setvalue(object o, IDictionary context)
		{			
			return base.setvalue(o, context);
		}
		protected override void internalRead(XmlNode node, IDictionary context)
		{			
			base.internalRead(node, context);
		}
		internal override void AsString(System.CodeDom.Compiler.IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{			
			w.WriteLine("NotImplemented");
		}
	}
	public class XRuntimeObject : IScriptingObject, IScriptingDataObject, IScriptingCallableObject
	{
		SubContext subContext;
		public XRuntimeObject(IDictionary context, IEnumerable<XFunction> init) : base()
		{
			subContext = new SubContext(context);
			// this is registered before the statements run, so they can refer to the object they
			// are building.
			subContext.AddAsLocal("this", this);
			foreach (XFunction stmt in init)
			{
				stmt.Get(subContext);
			}
		}
		public object GetProperty(string name)
		{
			return subContext.GetLocal(name);
		}
		public void SetProperty(string name, object value)
		{
			subContext.AddAsLocal(name, value);
		}
		public object Call(string functionname, params object[] args)
		{
			return XDefFunction.DoCall(subContext, functionname, null, args);
		}
	}
}
