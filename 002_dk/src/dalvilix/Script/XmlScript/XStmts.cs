/*
 * A statement block: evaluates its operands in order against the same context, and the value of
 * the last one is the block's value, or null when it has none. Written as text, the operands sit
 * between braces with nothing between them. The function is known by the names Stmts and
 * Statements, and XF builds its XML form under Stmts.
 */
using System.Collections;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml.Linq;

namespace dk.dalvilix.Script.XmlScript
{
    public class XStmts : XFunction
    {
        public XStmts() { }
        public XStmts(params object[] stmts)
        {
            AddOperands(stmts);
        }

        protected override object getvalue(IDictionary context)
        {
            object result = null;
            // Every operand runs, but only the last value is kept; for {a, b, c} the block yields
            // c's value.
            foreach (XFunction x in Operands)
                result = x.Get(context);
            return result;
        }

        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            w.Write("{");
            foreach (XFunction x in Operands)
                x.AsString(w, options, context);
            w.Write("}");
        }

        public static XElement XF(params XElement[] stmts)
        {
            return XFunc("Stmts", stmts);
        }

        protected override IEnumerable<string> GetNames()
        {
            yield return "Stmts";
            yield return "Statements";
        }
    }
}
