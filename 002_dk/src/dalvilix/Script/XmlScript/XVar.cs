using System;
using System.CodeDom.Compiler;
using System.Collections;

namespace dk.dalvilix.Script.XmlScript
{
	/// <summary>
	/// A value of the context: operand 0 is its name; a second operand is assigned to it first.
	/// </summary>
	public class XVar : XFunction
	{
		protected override object getvalue(IDictionary context)
		{
			object name = this[0].Get(context);
			if (Operands.Count > 1)
				context[name] = this[1].Get(context);
			return context[name];
		}

		internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{
			w.Write("not implementet");
		}
	}

	/// <summary>
	/// The service the context (an IServiceProvider) holds for the type operand 0 gives.
	/// </summary>
	public class XService : XFunction
	{
		protected override object getvalue(IDictionary context)
		{
			return ((IServiceProvider)context).GetService((Type)this[0].Get(context));
		}

		internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{
			w.Write("not implementet");
		}
	}
}
