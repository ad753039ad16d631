/*
 * Defines script expression nodes for multiplication, subtraction, field access, method invocation
 * and by-name member access, each an XFunction whose operands are evaluated against a shared
 * context dictionary. Evaluation goes through getvalue, which reads operands in index order with
 * Get(context), while XField and XNamedMember also override setvalue so an expression can be
 * assigned to. AsString renders a node back to infix or call text, and GetNames lists the names
 * each node answers to. XNamedMember picks a property, field, event or method node at evaluation
 * time from the object's runtime type, copies its Node and operands into it and forwards the call.
 * XNamedField and XNamedMethod fix the member name in the constructor, so their operand lists
 * carry no name operand and everything after the object shifts down by one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.CodeDom.Compiler;
using System.Linq;

namespace dk.dalvilix.Script.XmlScript
{
    /// <summary>
    /// Multiplies any number of operands, two or more, folding from left to right.
    /// </summary>
    public class XMultiplication : XFunction
    {
        public XMultiplication() { }

        public XMultiplication(params object[] operands) { AddOperands(operands); }


        /// <summary>
        /// Operands are named op0, op1, and so on, by position.
        /// </summary>
        public override string getoperandname(int i) { return "op" + i; }

        protected override object getvalue(IDictionary context)
        {
            // Fewer than two operands throws, so a single or empty multiplication is never treated
            // as its own value.
            int n = Operands.Count;
            if (n < 2)
            {
                throw (new Exception("Multiply skal have mindst 2 argumenter"));
            }

            // The first value seeds the fold and each later one is combined through the base
            // Multiply, so operands 2, 3, 4 give Multiply(Multiply(2, 3), 4).
            object val = this[0].Get(context);
            for (int i = 1; i < n; i++)
            {
                val = Multiply(val, this[i].Get(context));
            }
            return val;
        }

        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            // Writes the operands separated by " * ", for example "a * b * c"; unlike getvalue it
            // has no count check before reading operand 0.
            this[0].AsString(w, options, context);
            for (int i = 1; i < Operands.Count; i++)
            {
                w.Write(" * ");
                this[i].AsString(w, options, context);
            }
        }

        protected override IEnumerable<string> GetNames()
        {
            yield return "Mult";
            yield return "Multiply";
            yield return "Multiplication";
        }

    }

    /// <summary>
    /// Binary subtraction with two operands, or negation with one; any operand past the second is
    /// ignored by getvalue.
    /// </summary>
    public class XSubtraction : XFunction
    {
        public XSubtraction() { }

        public XSubtraction(object x, object y) { AddOperands(new object[] { x, y }); }


        /// <summary>
        /// Only the first two positions have names; any higher index gets null.
        /// </summary>
        public override string getoperandname(int i)
        {
            switch (i)
            {
                case 0: return "x";
                case 1: return "y";
            }
            return null;
        }

        protected override object getvalue(IDictionary context)
        {
            if (Operands.Count < 1)
            {
                throw (new Exception("Subtraction skal have mindst 1 argument"));
            }

            object val = this[0].Get(context);
            // With two or more operands the result is Subtraction(x, y); with exactly one it is
            // UMinus(x), so a single operand 5 is evaluated as UMinus(5).
            if (Operands.Count > 1)
            {
                object val2 = this[1].Get(context);
                return Subtraction(val, val2);
            }
            else
            {
                return UMinus(val);
            }
        }

        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            // A single operand renders as "-(x)" so the negation stays readable; otherwise the
            // form is "x - y".
            if (Operands.Count < 2)
            {
                w.Write("-(");
                this[0].AsString(w, options, context);
                w.Write(")");
                return;
            }
            this[0].AsString(w, options, context);
            w.Write(" - ");
            this[1].AsString(w, options, context);
        }

        protected override IEnumerable<string> GetNames()
        {
            yield return "Sub";
            yield return "Minus";
            yield return "Subtract";
            yield return "Subtraction";
        }
    }

    /// <summary>
    /// Reads a field or scripting property from an object and, when a third value operand is
    /// present, writes it first and returns the value read back.
    /// </summary>
    public class XField : XFunction
    {
        public XField() { }

        public XField(object obj, object name) { AddOperands(new object[] { obj, name }); }

        /// <summary>
        /// Chains to the two-operand constructor so object and name take positions 0 and 1 and the
        /// value takes position 2.
        /// </summary>
        public XField(object obj, object name, object value) : this(obj, name) { AddOperands(new object[] { value }); }

        public override string getoperandname(int i)
        {
            switch (i)
            {
                case 0: return "object";
                case 1: return "name";
                case 2: return "value";
            }
            return null;
        }

        /// <summary>
        /// Virtual so subclasses can change where the target object comes from; here it is always
        /// operand 0.
        /// </summary>
        protected virtual object getobject(IDictionary context)
        {
            if (Operands.Count < 1)
            {
                throw (new Exception("Field skal have et object som første argument"));
            }

            return this[0].Get(context);
        }

        /// <summary>
        /// The name operand is cast to string, so a non-string result throws an
        /// InvalidCastException.
        /// </summary>
        protected virtual string getfieldname(IDictionary context)
        {
            if (Operands.Count < 2)
            {
                throw (new Exception("Field skal have et fieldname som andet argument"));
            }

            return ((string)this[1].Get(context));
        }

        /// <summary>
        /// Returns null when there is no value operand, and getvalue reads null as "no write".
        /// </summary>
        protected virtual object getval(IDictionary context)
        {
            if (Operands.Count > 2)
            {
                return this[2].Get(context);
            }
            return null;
        }


        protected override object getvalue(IDictionary context)
        {
            object ob = getobject(context);
            string fn = getfieldname(context);
            object val = getval(context);
            // Objects implementing IScriptingDataObject are accessed through their own property
            // interface; any other object goes through reflection on its public fields.
            if (ob is IScriptingDataObject)
            {
                IScriptingDataObject df = ob as IScriptingDataObject;
                // A value that evaluates to null is not written, so getvalue cannot set a field to
                // null; setvalue can.
                if (val != null)
                {
                    df.SetProperty(fn, val);
                }
                return df.GetProperty(fn);
            }
            else
            {
                if (val != null)
                {
                    ob.GetType().GetField(fn).SetValue(ob, val);
                }
                // After an optional write the field is read again, so the expression yields the
                // stored value and not the operand.
                return ob.GetType().GetField(fn).GetValue(ob);
            }
        }

        /// <summary>
        /// Assignment path: writes o to the named field or property without evaluating any value
        /// operand, and returns o.
        /// </summary>
        protected override object setvalue(object o, IDictionary context)
        {
            object ob = getobject(context);
            string fn = getfieldname(context);
            if (ob is IScriptingDataObject)
            {
                (ob as IScriptingDataObject).SetProperty(fn, o);
            }
            else
            {
                // Uses reflection on the runtime type; a missing field makes GetField return null,
                // and the SetValue call then throws.
                ob.GetType().GetField(fn).SetValue(ob, o);
            }
            return o;
        }


        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            w.Write("not implementet");
        }

        protected override IEnumerable<string> GetNames()
        {
            yield return "Fld";
            yield return "Field";
        }

    }

    public class XMethod : XFunction
    {
        public XMethod() { }

        /// <summary>
        /// Operand layout is object, name and then call arguments; a null parameters array adds no
        /// arguments.
        /// </summary>
        public XMethod(object obj, object name, params object[] parameters)
        {
            AddOperands(new object[] { obj, name });
            if (parameters != null) { AddOperands(parameters); }
        }

        public override string getoperandname(int i)
        {
            switch (i)
            {
                case 0: return "object";
                case 1: return "name";
            }

            // Argument positions are numbered from 1, so operand index 2 is named param1.
            return "param" + (i - 1);
        }

        protected virtual object getobject(IDictionary context)
        {
            if (Operands.Count < 1)
            {
                throw (new Exception("Method skal have et object som første argument"));
            }

            return this[0].Get(context);
        }

        protected virtual string getmethodname(IDictionary context)
        {
            if (Operands.Count < 2)
            {
                throw (new Exception("Method skal have et navn som andet argument"));
            }

            return ((string)this[1].Get(context));
        }

        /// <summary>
        /// Index of the first argument operand; XNamedMethod overrides it to 1 because it stores no
        /// name operand.
        /// </summary>
        protected virtual int getparamstart(IDictionary context)
        {
            return 2;
        }

        /// <summary>
        /// Evaluates every operand from getparamstart to the end in order and returns them as an
        /// object array for the call.
        /// </summary>
        protected virtual object[] getparameters(IDictionary context)
        {
            ArrayList ar = new ArrayList();
            for (int i = getparamstart(context); i < Operands.Count; i++)
            {
                ar.Add(this[i].Get(context));
            }
            return ar.ToArray();
        }

        protected override object getvalue(IDictionary context)
        {
            object res = null;
            object ob = getobject(context);
            string mn = getmethodname(context);
            object[] ps = getparameters(context);
            // IScriptingCallableObject handles the call by name itself; any other object is
            // resolved through getMethod from the argument values and invoked with reflection.
            if (ob is IScriptingCallableObject)
            {
                res = (ob as IScriptingCallableObject).Call(mn, ps);
            }
            else
            {
                var mi = getMethod(ob, mn, ps);

                // If no matching method is found, nothing is invoked and the result stays null.
                if (mi != null)
                {
                    res = mi.Invoke(ob, ps);
                }
            }
            return res;
        }

        /// <summary>
        /// Renders as object.name(arg1,arg2); the name comes from getmethodname, so a name operand
        /// is evaluated against the context here as well.
        /// </summary>
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            this[0].AsString(w, options, context);
            w.Write(".");
            w.Write(getmethodname(context));
            w.Write("(");
            bool f = true;
            for (int i = getparamstart(context); i < Operands.Count; i++)
            {
                if (!f) { w.Write(","); }
                f = false;
                this[i].AsString(w, options, context);
            }
            w.Write(")");
        }

        protected override IEnumerable<string> GetNames()
        {
            yield return "Method";
            yield return "Invoke";
        }
    }

    /// <summary>
    /// Field access where the field name is fixed at construction, leaving operand 0 for the object
    /// and operand 1 for an optional value.
    /// </summary>
    public class XNamedField : XField
    {
        public override string getoperandname(int i)
        {
            switch (i)
            {
                case 0: return "object";
                case 1: return "value";
            }
            return null;
        }


        public string Fieldname { get; private set; }

        public XNamedField(string fieldname)
        {
            Fieldname = fieldname;
        }

        /// <summary>
        /// Ignores the operands and always returns the constructor's name, which replaces the name
        /// operand used by XField.
        /// </summary>
        protected override string getfieldname(IDictionary context)
        {
            return Fieldname;
        }

        /// <summary>
        /// Looks at position 1, not position 2, because this node has no name operand.
        /// </summary>
        protected override object getval(IDictionary context)
        {
            if (Operands.Count > 1)
            {
                return this[1].Get(context);
            }
            return null;
        }

        protected override IEnumerable<string> GetNames()
        {
            yield return "Fld";
            yield return "Field";
            yield return "NamedField";
        }

        /// <summary>
        /// Supplies the fixed name as an XAttribute called name, since the name is not among the
        /// operands.
        /// </summary>
        protected override IEnumerable<object> GetHardCodedOperands()
        {
            yield return new XAttribute("name", Fieldname);
        }
    }

    /// <summary>
    /// Resolves a member by name on the evaluated object and hands the whole call to a matching
    /// property, field, event or method node.
    /// </summary>
    public class XNamedMember : XFunction
    {
        public string Membername { get; private set; }

        public override string getoperandname(int i)
        {
            if (i == 0) { return "object"; }
            // Argument names start at param1 for index 1, just after the object.
            return "param" + i;
        }


        public XNamedMember(string membername)
        {
            Membername = membername;
        }

        protected virtual object[] getparameters(IDictionary context)
        {
            ArrayList ar = new ArrayList();
            for (int i = 1; i < Operands.Count; i++)
            {
                ar.Add(this[i].Get(context));
            }
            return ar.ToArray();
        }

        protected override object getvalue(IDictionary context)
        {
            if (Operands.Count < 1)
            {
                throw (new Exception(Membername + " skal have et object som første argument"));
            }

            // Lookup order is property, then public field, then event, and a method is used when
            // none of these exists; a name used by both a property and a field therefore resolves
            // to the property.
            object val = this[0].Get(context);
            XFunction func = null;
            if (val.GetType().GetProperty(Membername) != null)
            {
                func = new XNamedProp(Membername, true);
            }
            else if (val.GetType().GetField(Membername) != null)
            {
                func = new XNamedField(Membername);
            }
            else if (val.GetType().GetEvent(Membername) != null)
            {
                func = new XNamedEvent(Membername);
            }
            else
            {
                func = new XNamedMethod(Membername);
            }
            // The delegate node takes this node's Node and every operand, including the object at
            // position 0, so its own operand layout lines up with this node's.
            func.Node = Node;
            foreach (object o in Operands)
            {
                func.Operands.Add(o);
            }
            return func.Get(context);
        }

        /// <summary>
        /// Same resolution as getvalue but with no method case: when the name matches no property,
        /// field or event, nothing is assigned and null is returned.
        /// </summary>
        protected override object setvalue(object o, IDictionary context)
        {
            if (Operands.Count < 1)
            {
                throw (new Exception(Membername + " skal have et object som første argument"));
            }

            object val = this[0].Get(context);
            XFunction func = null;
            if (val.GetType().GetProperty(Membername) != null)
            {
                func = new XNamedProp(Membername, true);
            }
            else if (val.GetType().GetField(Membername) != null)
            {
                func = new XNamedField(Membername);
            }
            else if (val.GetType().GetEvent(Membername) != null)
            {
                func = new XNamedEvent(Membername);
            }

            if (func != null)
            {
                func.Node = Node;
                foreach (object ob in Operands)
                {
                    func.Operands.Add(ob);
                }
                return func.Set(o, context);
            }

            return null;
        }


        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            w.Write("not implementet");
        }

        protected override IEnumerable<string> GetNames()
        {
            // The only name reported is the member name itself.
            yield return Membername;
        }

    }

    /// <summary>
    /// Method call where the name is fixed at construction, so argument operands start at index 1
    /// instead of 2.
    /// </summary>
    public class XNamedMethod : XMethod
    {
        public override string getoperandname(int i)
        {
            if (i == 0) { return "object"; }
            // Index 1 is named param1, the same label XMethod gives index 2, so argument names
            // match in both layouts.
            return "param" + i;
        }


        internal string Methodname { get; private set; }

        public XNamedMethod(string methodname)
        {
            Methodname = methodname;
        }

        protected override string getmethodname(IDictionary context)
        {
            return Methodname;
        }

        /// <summary>
        /// Moves the argument start to 1, which getparameters and AsString both use.
        /// </summary>
        protected override int getparamstart(IDictionary context)
        {
            return 1;
        }


        protected override IEnumerable<string> GetNames()
        {
            yield return "Medthod";
            yield return "Invoke";
            yield return "NamedMethod";
        }

        /// <summary>
        /// Supplies the fixed method name as an XAttribute called name, since no operand holds it.
        /// </summary>
        protected override IEnumerable<object> GetHardCodedOperands()
        {
            yield return new XAttribute("name", Methodname);
        }

    }


}
