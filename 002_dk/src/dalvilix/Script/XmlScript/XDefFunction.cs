using System;
using System.CodeDom.Compiler;
using System.Collections;

namespace dk.dalvilix.Script.XmlScript
{
	/// <summary>
	/// Defines a function: operand 0 is its name, the last operand its body and those between the
	/// names of its parameters. Evaluating it stores it in the context under its name.
	/// </summary>
	public class XDefFunction : XFunction
	{
		protected override object getvalue(IDictionary context)
		{
			context[this[0].Get(context)] = this;
			return this;
		}

		/// <summary>
		/// Runs the function stored in ctx under name, in a SubContext over ctx holding its
		/// parameters (missing arguments are null) and self as "this" when given.
		/// </summary>
		public static object DoCall(IDictionary ctx, string name, object self, object[] args)
		{
			XDefFunction f = ctx[name] as XDefFunction;
			if (f == null)
				throw new Exception(name + " er ikke en funktion");
			SubContext sub = new SubContext(ctx);
			if (self != null)
				sub.AddAsLocal("this", self);
			int n = f.Operands.Count - 2;
			for (int i = 0; i < n; i++)
				sub.AddAsLocal(f[i + 1].Get(ctx), i < args.Length ? args[i] : null);
			return f[n + 1].Get(sub);
		}

		internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{
			w.Write("not implementet");
		}
	}
}
