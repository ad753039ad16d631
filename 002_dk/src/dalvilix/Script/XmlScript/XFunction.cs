using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using dk.dalvilix.Util;

namespace dk.dalvilix.Script.XmlScript
{
	public abstract class ParserValue
	{
		public abstract object Get(IDictionary context);
	}

	/// <summary>
	/// Script-built objects: scripts read and write their members and call their functions by name.
	/// </summary>
	public interface IScriptingObject
	{
	}

	/// <summary>
	/// A node of a script: its operands are the functions read from the child nodes of its
	/// element. An element is read by the class that gives its name in GetNames; a name no class
	/// gives is read as an XNamedMember of that name. A text child becomes an XString operand.
	/// </summary>
	public abstract class XFunction : ParserValue, IXmlRead
	{
		public enum ToStringOptions { None }

		public ArrayList Operands { get; } = new ArrayList();
		public XmlNode Node { get; set; }
		public XFunction this[int i] { get { return (XFunction)Operands[i]; } }

		/// <summary>
		/// Values that are not functions are wrapped as constants: null, string and int.
		/// </summary>
		public void AddOperands(params object[] ops)
		{
			foreach (object o in ops)
				Operands.Add(o is XFunction ? o : o == null ? new XNull() : o is string ? new XString((string)o) : o is int ? (object)new XInteger((int)o) : throw new ArgumentException("Ukendt operand " + o.GetType()));
		}

		public override object Get(IDictionary context) { return getvalue(context); }
		public object Set(object value, IDictionary context) { return setvalue(value, context); }
		protected abstract object getvalue(IDictionary context);
		protected virtual object setvalue(object o, IDictionary context)
		{
			throw new NotSupportedException(GetType().Name + " kan ikke tildeles en værdi");
		}

		public void Read(XmlNode node, IDictionary context)
		{
			Node = node;
			internalRead(node, context);
		}
		protected virtual void internalRead(XmlNode node, IDictionary context)
		{
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child is XmlElement)
					Operands.Add(FromXml((XmlElement)child, context));
				else if (child is XmlText || child is XmlCDataSection)
					Operands.Add(new XString(child.Value));
			}
		}

		static Dictionary<string, Type> names;
		internal static XFunction FromXml(XmlElement e, IDictionary context)
		{
			if (names == null)
				names = typeof(XFunction).Assembly.GetTypes()
					.Where(t => t.IsSubclassOf(typeof(XFunction)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
					.SelectMany(t => ((XFunction)Activator.CreateInstance(t)).GetNames().Select(n => new KeyValuePair<string, Type>(n, t)))
					.ToDictionary(p => p.Key, p => p.Value);
			Type type;
			XFunction f = names.TryGetValue(e.LocalName, out type) ? (XFunction)Activator.CreateInstance(type) : new XNamedMember(e.LocalName);
			f.Read(e, context);
			return f;
		}

		protected virtual IEnumerable<string> GetNames() { yield return GetType().Name.Substring(1); }
		protected virtual IEnumerable<object> GetHardCodedOperands() { yield break; }
		public virtual string getoperandname(int i) { return null; }
		internal abstract void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context);

		protected static XElement XFunc(string name, params object[] content) { return new XElement(name, content); }

		/// <summary>
		/// null gives default(T); other values are converted when they are not already a T.
		/// </summary>
		public static T ConvertOrCast<T>(object o)
		{
			return o == null ? default(T) : o is T ? (T)o : (T)Convert.ChangeType(o, typeof(T), CultureInfo.InvariantCulture);
		}
		protected static T Cast<T>(object o) { return ConvertOrCast<T>(o); }

		/// <summary>
		/// The first public method of that name whose parameters take the arguments.
		/// </summary>
		protected MethodBase getMethod(object target, string name, object[] args)
		{
			args = args ?? new object[0];
			return target.GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length
				&& m.GetParameters().Zip(args, (p, a) => a == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(a)).All(ok => ok));
		}

		// The operators follow C#'s own rules for the runtime types (numeric promotion, string +).
		protected static object Equal(object a, object b)
		{
			return Equals(a, b) || (IsNumber(a) && IsNumber(b) && (dynamic)a == (dynamic)b);
		}
		static bool IsNumber(object o)
		{
			TypeCode c = Convert.GetTypeCode(o);
			return c >= TypeCode.SByte && c <= TypeCode.Decimal;
		}
		protected static object GreaterThan(object a, object b) { return (dynamic)a > (dynamic)b; }
		protected static object GreaterThanEqual(object a, object b) { return (dynamic)a >= (dynamic)b; }
		protected static object LessThan(object a, object b) { return (dynamic)a < (dynamic)b; }
		protected static object LessThanEqual(object a, object b) { return (dynamic)a <= (dynamic)b; }
		protected static object Addition(object a, object b) { return (dynamic)a + (dynamic)b; }
		protected static object Subtraction(object a, object b) { return (dynamic)a - (dynamic)b; }
		protected static object Multiply(object a, object b) { return (dynamic)a * (dynamic)b; }
		protected static object Division(object a, object b) { return (dynamic)a / (dynamic)b; }
		protected static object Modulus(object a, object b) { return (dynamic)a % (dynamic)b; }
		protected static object UMinus(object a) { return -(dynamic)a; }
		protected static object Exponentiation(object a, object b) { return Math.Pow(Convert.ToDouble(a), Convert.ToDouble(b)); }
	}
}
