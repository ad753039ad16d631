/*
 * Small runtime script functions: taking a value's type, constructing objects, converting to a
 * string, and passing a string through the CryptUtils AES encryption and decryption. Each one
 * evaluates its operands against the context when it is called. Each checks its operand count and
 * throws a plain Exception when the count is wrong.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Reflection;
using System.ComponentModel.Design;
using dk.dalvilix.Script.XmlScript;

namespace dk.dalvilix.Script.XmlScript
{
	public class XGetType : XFunction
	{
		public XGetType() : base() {}
		public XGetType(object op) : base() {AddOperands(op);}
		/// <summary>
		/// Needs exactly one operand. A null operand value throws a NullReferenceException.
		/// </summary>
		protected override object getvalue(IDictionary context)
		{
			if (Operands.Count != 1) throw new Exception("GetType have 1 argument");
			return this[0].Get(context).GetType();
		}
		internal override void AsString(System.CodeDom.Compiler.IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{			
			w.Write("not implementet");
		}
	}
	public class XNew : XFunction
	{
		public override string getoperandname(int i)
		{
			if (i == 0) return "type";
			return "arg"+i.ToString();
		}
		
		public XNew() : base() {}
		public XNew(object objectOrType, params object[] arguments) : base()
		{
			AddOperands(objectOrType);
			if (arguments != null && arguments.Length > 0)
				AddOperands(arguments);
		}
		/// <summary>
		/// Objects that provide their own scripting constructor take precedence. Otherwise the
		/// constructor is matched by the exact runtime types of the arguments (object for a null
		/// one), and the result is null when none matches.
		/// </summary>
		protected override object getvalue(IDictionary context)
		{
			object obj = null;
			if (Operands.Count < 1) throw new Exception("New skal have mindst 1 argument (en type eller et object)");
			object typeOrObject = this[0].Get(context);
			ArrayList objargs = new ArrayList();
			// Operands after the first are the constructor arguments. They are evaluated in order
			// before any constructor is chosen.
			for (int i = 1; i < Operands.Count; i++)
			{
				objargs.Add(this[i].Get(context));
			}
			object[] args = objargs.ToArray();
			if (typeOrObject is IHasScriptingConstructor)
				obj = (typeOrObject as IHasScriptingConstructor).New(args);
			else
			{
				Type type;
				// A non-Type object stands for its own type, so New on an instance creates a new
				// object of the same type.
				if (typeOrObject is Type)
					type = (Type)typeOrObject;
				else
					type = typeOrObject.GetType();
				ArrayList argtypes = new ArrayList();
				foreach (object arg in args)
				{
					// A null argument contributes typeof(object). For arguments (5, null) the
					// lookup therefore uses (Int32, Object), and a constructor whose second
					// parameter is string is not selected.
					argtypes.Add(arg == null ? typeof(object) : arg.GetType());
				}
				Type[] targs = (Type[])argtypes.ToArray(typeof(Type));
				
				ConstructorInfo ci = type.GetConstructor(targs);
				if (ci != null)
					obj = ci.Invoke(args);
			}
			return obj;
		}
		internal override void AsString(System.CodeDom.Compiler.IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{			
			w.Write("not implementet");
		}
		/// <summary>
		/// Builds a New call element from a type or object element followed by the argument
		/// elements.
		/// </summary>
		private static XElement XF(XElement typeOrObject, params XElement[] arguments)
		{
			XElement xf = XFunc("New", typeOrObject);
			xf.Add(arguments);
			return xf;
		}
	}
	public class XToString : XFunction
	{
		public XToString() : base() {}
		public XToString(object op) : base() {AddOperands(op);}
		/// <summary>
		/// Only the first operand is used; any extra ones are accepted and ignored. A null value
		/// throws.
		/// </summary>
		protected override object getvalue(IDictionary context)
		{
			if (Operands.Count < 1) throw new Exception("ToString skal have 1 argument");
			return this[0].Get(context).ToString();
		}
		internal override void AsString(System.CodeDom.Compiler.IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{			
			w.Write("not implementet");
		}
		public static XElement XF(XElement xfunc)
		{
			return XFunc("ToString", xfunc);
		}
	}
	public class XDecrypt : XFunction
	{
		public XDecrypt() : base() {}
		public XDecrypt(object encrypted) : base() {AddOperands(encrypted);}
		/// <summary>
		/// A non-string value is first converted with Convert.ChangeType, so the integer 42 becomes
		/// "42" before decryption.
		/// </summary>
		protected override object getvalue(IDictionary context)
		{
			if (Operands.Count != 1) throw new Exception("Decrypt skal have 1 argument");
			object val = this[0].Get(context);
			if (!(val is string))
				val = Convert.ChangeType(val,typeof(string));
			return dk.dalvilix.Cryptography.CryptUtils.DALVILIX_AES_decrypt((string)val);
		}
		internal override void AsString(System.CodeDom.Compiler.IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{			
			w.Write("not implementet");
		}
	}
	public class XEncrypt : XFunction
	{
		public XEncrypt() : base() {}
		public XEncrypt(object decrypted) : base() {AddOperands(decrypted);}
		/// <summary>
		/// Uses the same conversion as XDecrypt: a non-string value is turned into a string before
		/// it is encrypted.
		/// </summary>
		protected override object getvalue(IDictionary context)
		{
			if (Operands.Count != 1) throw new Exception("Encrypt skal have 1 argument");
			object val = this[0].Get(context);
			if (!(val is string))
				val = Convert.ChangeType(val,typeof(string));
			return dk.dalvilix.Cryptography.CryptUtils.DALVILIX_AES_encrypt((string)val);
		}
		internal override void AsString(System.CodeDom.Compiler.IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{			
			w.Write("not implementet");
		}
	}
}
