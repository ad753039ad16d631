/*
 * Implements the operators of an XML-driven script language: comparisons, logical not and or, for
 * and foreach loops, and arithmetic. Each class derives from XFunction, stores its arguments as
 * positional operands through AddOperands, and in getvalue evaluates them with Get against a
 * shared IDictionary context before passing the values to an inherited helper such as Equal or
 * Addition. AsString writes the same tree back as infix text by recursing into each operand. The
 * context dictionary is the only state the operators share: loops write into it and later operands
 * read from it, so operand order decides what each step sees. GetNames yields the names tied to
 * each function, and getoperandname labels the positional operands.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections;
using System.Xml.Linq;

namespace dk.dalvilix.Script.XmlScript
{
    /// <summary>
    /// Binary equality: both operands are always evaluated, left first, and the inherited Equal
    /// helper decides the result.
    /// </summary>
    public class XEqual : XFunction
    {
        /// <summary>
        /// Leaves the operand list empty; exactly two operands must be present before evaluation,
        /// or getvalue throws.
        /// </summary>
        public XEqual()
        {
        }
        /// <summary>
        /// x becomes operand 0 and y becomes operand 1, which is the order getvalue and AsString
        /// use.
        /// </summary>
        public XEqual(object x,object y)
        {
            this.AddOperands(x, y);

        }
        /// <summary>
        /// Only positions 0 and 1 have labels; any other index gets null.
        /// </summary>
        public override string getoperandname(int i)
        {
            switch (i)
            {
                case 0: return "x";
                case 1: return "y";
                default: return null;
            }
        }
        /// <summary>
        /// The count is checked before indexing, so a wrong arity throws here. Three operands, for
        /// example, raise an exception rather than having the third silently ignored.
        /// </summary>
        protected override object getvalue(IDictionary context)
        {
            if (this.Operands.Count != 2)
                throw new Exception("Equal skal have 2 argumenter");
            ParserValue left = this[0];
            ParserValue right = this[1];
            object leftValue = left.Get(context);
            object rightValue = right.Get(context);
            return Equal(leftValue, rightValue);
        }
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            this[0].AsString(w, options, context);
            w.Write(" == ");
            this[1].AsString(w, options, context);
        }
        /// <summary>
        /// Builds an XElement call under the name EQ with the two argument elements in order; EQ is
        /// also the first name GetNames yields.
        /// </summary>
        public static XElement XF(XElement arg1, XElement arg2)
        {
            return XFunction.XFunc("EQ", arg1, arg2);
        }
        protected override IEnumerable<string> GetNames()
        {
            yield return "EQ";
            yield return "Equal";
        }
    }

    /// <summary>
    /// Greater-than: operand 0 is the left side, so the result is GreaterThan(x, y), written as x
    /// &gt; y.
    /// </summary>
    public class XGreaterThan : XFunction
    {
        public XGreaterThan()
        {
        }
        public XGreaterThan(object x, object y)
        {
            this.AddOperands(x, y);
        }
        public override string getoperandname(int i)
        {
            switch (i)
            {
                case 0: return "x";
                case 1: return "y";
                default: return null;
            }
        }
        /// <summary>
        /// Both sides are evaluated before the comparison, left then right, so any side effects in
        /// the context happen in that order.
        /// </summary>
        protected override object getvalue(IDictionary context)
        {
            if (this.Operands.Count != 2)
                throw new Exception("> skal have 2 argumenter");
            ParserValue left = this[0];
            ParserValue right = this[1];
            object leftValue = left.Get(context);
            object rightValue = right.Get(context);
            return GreaterThan(leftValue, rightValue);
        }
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            this[0].AsString(w, options, context);
            w.Write(" > ");
            this[1].AsString(w, options, context);
        }
        protected override IEnumerable<string> GetNames()
        {
            yield return "GT";
            yield return "GreaterThan";
        }
    }

    /// <summary>
    /// Greater-than-or-equal with the same two-operand shape; the comparison itself is done by the
    /// inherited GreaterThanEqual.
    /// </summary>
    public class XGreaterThanEqual : XFunction
    {
        public XGreaterThanEqual()
        {
        }
        public XGreaterThanEqual(object x, object y)
        {
            this.AddOperands(x, y);
        }
        public override string getoperandname(int i)
        {
            switch (i)
            {
                case 0: return "x";
                case 1: return "y";
                default: return null;
            }
        }
        protected override object getvalue(IDictionary context)
        {
            if (this.Operands.Count != 2)
                throw new Exception(">= skal have 2 argumenter");
            ParserValue left = this[0];
            ParserValue right = this[1];
            object leftValue = left.Get(context);
            object rightValue = right.Get(context);
            return GreaterThanEqual(leftValue, rightValue);
        }
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            this[0].AsString(w, options, context);
            w.Write(" >= ");
            this[1].AsString(w, options, context);
        }
        protected override IEnumerable<string> GetNames()
        {
            yield return "GTE";
            yield return "GreaterThanEqual";
        }
    }

    /// <summary>
    /// Less-than: operand 0 is compared against operand 1 through the inherited LessThan.
    /// </summary>
    public class XLessThan : XFunction
    {
        public XLessThan()
        {
        }
        public XLessThan(object x, object y)
        {
            this.AddOperands(x, y);
        }
        public override string getoperandname(int i)
        {
            switch (i)
            {
                case 0: return "x";
                case 1: return "y";
                default: return null;
            }
        }
        protected override object getvalue(IDictionary context)
        {
            if (this.Operands.Count != 2)
                throw new Exception("< skal have 2 argumenter");
            ParserValue left = this[0];
            ParserValue right = this[1];
            object leftValue = left.Get(context);
            object rightValue = right.Get(context);
            return LessThan(leftValue, rightValue);
        }
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            this[0].AsString(w, options, context);
            w.Write(" < ");
            this[1].AsString(w, options, context);
        }
        protected override IEnumerable<string> GetNames()
        {
            yield return "LT";
            yield return "LessThan";
        }
    }

    /// <summary>
    /// Less-than-or-equal; getvalue throws unless exactly two operands are present.
    /// </summary>
    public class XLessThanEqual : XFunction
    {
        public XLessThanEqual()
        {
        }
        public XLessThanEqual(object x, object y)
        {
            this.AddOperands(x, y);
        }
        public override string getoperandname(int i)
        {
            switch (i)
            {
                case 0: return "x";
                case 1: return "y";
                default: return null;
            }
        }
        protected override object getvalue(IDictionary context)
        {
            if (this.Operands.Count != 2)
                throw new Exception("<= skal have 2 argumenter");
            ParserValue left = this[0];
            ParserValue right = this[1];
            object leftValue = left.Get(context);
            object rightValue = right.Get(context);
            return LessThanEqual(leftValue, rightValue);
        }
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            this[0].AsString(w, options, context);
            w.Write(" <= ");
            this[1].AsString(w, options, context);
        }
        protected override IEnumerable<string> GetNames()
        {
            yield return "LTE";
            yield return "LessThanEqual";
        }
    }

    /// <summary>
    /// Logical negation of a single operand.
    /// </summary>
    public class XNot : XFunction
    {
        public XNot()
        {
        }
        public XNot(object op)
        {
            this.AddOperands(op);
        }
        public override string getoperandname(int i)
        {
            // Index 0 is labelled op; every other index gets null.
            if (i == 0)
                return "op";
            return null;
        }
        protected override object getvalue(IDictionary context)
        {
            if (this.Operands.Count != 1)
                throw new Exception("Not skal have 1 argument");
            ParserValue op = this[0];
            object b = op.Get(context);
            // The operand must produce a boxed bool; a null or non-boolean result makes the
            // unboxing cast throw.
            return !((bool)b);
        }
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            // The parentheses keep compound operands unambiguous, so a negated comparison prints
            // as !(a == b).
            w.Write("!(");
            this[0].AsString(w, options, context);
            w.Write(")");
        }
        static XElement XF(XElement operand)
        {
            return XFunc("Not", operand);
        }
    }

    /// <summary>
    /// Logical or over any number of operands.
    /// </summary>
    public class XOr : XFunction
    {
        public XOr()
        {
        }
        /// <summary>
        /// XOr(a, b, c) adds three operands in that order; with none, the list stays empty and
        /// evaluation yields false.
        /// </summary>
        public XOr(params object[] operands)
        {
            this.AddOperands(operands);
        }
        /// <summary>
        /// Labels are generated for any index, e.g. op0, op1, op2, because the arity is open.
        /// </summary>
        public override string getoperandname(int i)
        {
            return "op"+i;
        }
        /// <summary>
        /// Short-circuits: the loop stops once b is true, so later operands are never evaluated.
        /// With operands false, true, X, X is skipped and the result is true. Each operand that is
        /// evaluated must produce a bool.
        /// </summary>
        protected override object getvalue(IDictionary context)
        {
            bool b = false;
            for (int i = 0; i < this.Operands.Count && !b; i++)
            {
                ParserValue op = this[i];
                b = (bool)op.Get(context);
            }
            return b;
        }
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            // first suppresses the separator before operand 0, so three operands print as a || b
            // || c; an empty list prints nothing.
            bool first = true;
            for(int i=0;i<this.Operands.Count;i++)
            {
                if(!first)
                    w.Write(" || ");
                first = false;
                this[i].AsString(w, options, context);
            }
        }
        public static XElement XF(params XElement[] boolstmts)
        {
            return XFunc("Or", boolstmts);
        }
    }

    /// <summary>
    /// C-style loop. Operand 0 is the initializer, 1 the condition, 2 the increment, and any
    /// further operands form the body.
    /// </summary>
    public class XFor : XFunction
    {
        public XFor()
        {
        }
        public XFor(object initiering, object condition, object incrementing, params object[] stmts)
        {
            this.AddOperands(initiering, condition, incrementing);
            // A caller can pass null explicitly for the params array, and only a non-null array is
            // added as body operands.
            if(stmts!=null)
                this.AddOperands(stmts);
        }
        /// <summary>
        /// Runs the initializer once. Then, while the condition evaluates to true, it runs body
        /// operands 3 onward in order, followed by the increment. Loop state can pass between steps
        /// only through the context. For example, if the initializer stores 0 under a key, the
        /// increment adds 1 and the condition tests it against 3, the body runs three times. The
        /// condition must produce a bool. The loop itself yields null.
        /// </summary>
        protected override object getvalue(IDictionary context)
        {
            if (this.Operands.Count < 3)
                throw new Exception("Et For-loop skal mindst have 3 argumenter (initiering,betingelse,incrementering,[eventuelt udførelse]");
            ParserValue initiering = this[0];
            ParserValue condition = this[1];
            ParserValue incrementering = this[2];

            initiering.Get(context);

            while ((bool)(condition.Get(context)))
            {
                for (int i = 3; i < this.Operands.Count; i++)
                {
                    this[i].Get(context);
                }
                incrementering.Get(context);
            }
            return null;
        }
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            w.Write("for( not implementet ){}");
        }
    }

    /// <summary>
    /// Iterates a collection, binding each element in the context under a name before running the
    /// body operands.
    /// </summary>
    public class XForeach : XFunction
    {
        public XForeach()
        {
        }
        /// <summary>
        /// itemname and list become operands 0 and 1; statements from stmts follow from index 2.
        /// </summary>
        public XForeach(object itemname, object list, params object[] stmts)
        {
            this.AddOperands(itemname,list);
            if (stmts != null)
                this.AddOperands(stmts);
        }
        /// <summary>
        /// Only the name and list positions are labelled; body positions get null.
        /// </summary>
        public override string getoperandname(int i)
        {
            switch (i)
            {
                case 0: return "itemname";
                case 1: return "list";
                default: return null;
            }
        }
        protected override object getvalue(IDictionary context)
        {
            if (this.Operands.Count < 2)
                throw new Exception("Foreach skal mindst have 2 argumenter (itemname,list, [eventuelt udførelse]");
            ParserValue itemname = this[0];
            ParserValue list = this[1];

            // The name operand must evaluate to a string, which becomes the context key for the
            // current element.
            string itemnm = (string)itemname.Get(context);
            object l = list.Get(context);
            IEnumerator ie = null;
            // Values that implement IEnumerable are enumerated directly.
            if (l is IEnumerable)
            {
                ie = ((IEnumerable)l).GetEnumerator();
            }
            else
            {
                // Fallback for values that expose GetEnumerator without implementing IEnumerable;
                // the result of that call is used as the IEnumerator.
                System.Reflection.MethodBase mi = this.getMethod(l, "GetEnumerator", null);
                if (mi != null)
                    ie = (IEnumerator)mi.Invoke(l,null);
            }
                // Before the body runs, each element is written to context[itemnm], overwriting
                // the previous one, so after the loop the key holds the last element. An empty
                // collection leaves the key untouched and never runs the body.
                while (ie.MoveNext())
                {
                    object loopitem = ie.Current;
                    context[itemnm] = loopitem;
                    for (int i = 2; i < this.Operands.Count; i++)
                    {
                        this[i].Get(context);
                    }
                }
            // Like XFor, the loop is evaluated only for its effect on the context.
            return null;
        }
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            w.Write("not implementet");

        }
   }



    /// <summary>
    /// Addition over two or more operands, combined left to right.
    /// </summary>
    public class XAddition : XFunction
    {
        public XAddition()
        {
        }
        public XAddition(params object[] operands)
        {
            this.AddOperands(operands);
        }
        public override string getoperandname(int i)
        {
            return "op" + i;
        }
        /// <summary>
        /// Left fold: b starts as operand 0, and each later operand is combined onto it. Operands
        /// 1, 2 and 3 give Addition(Addition(1, 2), 3). Each operand is evaluated just before it is
        /// combined.
        /// </summary>
        protected override object getvalue(IDictionary context)
        {
            int cnt = this.Operands.Count;
            if (cnt < 2)
                throw new Exception("Addition skal have mindst 2 argumenter");

            ParserValue op = this[0];
            object b = op.Get(context);
            for (int i = 1; i < cnt; i++)
            {
                ParserValue op2 = this[i];
                b = Addition(b, op2.Get(context));
            }
            return b;
        }
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            this[0].AsString(w, options, context);
            // Writes " + " between operands, so three operands print as a + b + c.
            for (int i = 1; i < this.Operands.Count; i++)
            {
                w.Write(" + ");
                this[i].AsString(w, options, context);
            }
        }
        /// <summary>
        /// Three names are yielded for this function.
        /// </summary>
        protected override IEnumerable<string> GetNames()
        {
            yield return "Add";
            yield return "Plus";
            yield return "Addition";
        }
    }

    /// <summary>
    /// Division: operand 0 is the dividend and operand 1 the divisor.
    /// </summary>
    public class XDivision : XFunction
    {
        public XDivision()
        {
        }
        public XDivision(object x, object y)
        {
            this.AddOperands(x, y);
        }
        public override string getoperandname(int i)
        {
            switch (i)
            {
                case 0: return "x";
                case 1: return "y";
                default: return null;
            }
        }
        /// <summary>
        /// Both values are evaluated before Division is called, so a zero divisor is left to the
        /// inherited helper to handle.
        /// </summary>
        protected override object getvalue(IDictionary context)
        {
            if (this.Operands.Count != 2)
                throw new Exception("Division skal have 2 argumenter");
            ParserValue dividend = this[0];
            ParserValue divisor = this[1];
            object dividendValue = dividend.Get(context);
            object divisorValue = divisor.Get(context);
            return Division(dividendValue, divisorValue);
        }
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            this[0].AsString(w, options, context);
            w.Write(" / ");
            this[1].AsString(w, options, context);
        }
        protected override IEnumerable<string> GetNames()
        {
            yield return "Div";
            yield return "Division";
        }
    }

    /// <summary>
    /// Power: operand 0 is the base and operand 1 the exponent, passed in that order to the
    /// inherited Exponentiation.
    /// </summary>
    public class XExponentiation : XFunction
    {
        public XExponentiation()
        {
        }
        public XExponentiation(object x, object y)
        {
            this.AddOperands(x, y);
        }
        public override string getoperandname(int i)
        {
            switch (i)
            {
                case 0: return "x";
                case 1: return "y";
                default: return null;
            }
        }
        /// <summary>
        /// Exactly two operands are required; the base is evaluated before the exponent.
        /// </summary>
        protected override object getvalue(IDictionary context)
        {
            if (this.Operands.Count != 2)
                throw new Exception("Exp skal have 2 argumenter");
            ParserValue powerBase = this[0];
            ParserValue exponent = this[1];
            object baseValue = powerBase.Get(context);
            object exponentValue = exponent.Get(context);
            return Exponentiation(baseValue, exponentValue);
        }
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            w.Write("not implementet");
        }
        /// <summary>
        /// All three names refer to this function; the misspelt Exponentation is kept as well.
        /// </summary>
        protected override IEnumerable<string> GetNames()
        {
            yield return "Exp";
            yield return "Exponentation";
            yield return "Exponentiation";
        }
    }

    /// <summary>
    /// Remainder: operand 0 is the dividend and operand 1 the divisor, passed to the inherited
    /// Modulus.
    /// </summary>
    public class XModulus : XFunction
    {
        public XModulus()
        {
        }
        public XModulus(object x, object y)
        {
            this.AddOperands(x, y);
        }
        public override string getoperandname(int i)
        {
            switch (i)
            {
                case 0: return "x";
                case 1: return "y";
                default: return null;
            }
        }
        /// <summary>
        /// The arity is checked before either operand is evaluated, so a wrong count throws before
        /// anything touches the context.
        /// </summary>
        protected override object getvalue(IDictionary context)
        {
            if (this.Operands.Count != 2)
                throw new Exception("Modulus skal have 2 argumenter");
            ParserValue dividend = this[0];
            ParserValue divisor = this[1];
            object dividendValue = dividend.Get(context);
            object divisorValue = divisor.Get(context);
            return Modulus(dividendValue, divisorValue);
        }
        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            // Prints the operands around " % ", matching the order used in evaluation.
            this[0].AsString(w, options, context);
            w.Write(" % ");
            this[1].AsString(w, options, context);
        }
        protected override IEnumerable<string> GetNames()
        {
            yield return "Mod";
            yield return "Modulus";
        }
    }
}
