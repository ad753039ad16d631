/*
 * Converts one operand to a float for scripts. Strings are parsed with the FloatParse extension,
 * and other values are handed to Cast<float>.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml.Linq;
using dk.dalvilix.Util;

namespace dk.dalvilix.Script.XmlScript {
    public class XFlt : XFunction {
        #region Constructors
        public XFlt() { }
        public XFlt(Object op) { AddOperands(op); }
        #endregion
        public override string getoperandname(int i) {
            return i == 0 ? "op" : null;
        }

        protected override object getvalue(IDictionary context) {
            // This check runs before the operand is evaluated, so a node with no operands fails
            // here rather than at this[0].
            if (Operands.Count != 1)
                throw new Exception("Float skal have et argument");
            object o = this[0].Get(context);
            if (o is string) {
                return o.ToString().FloatParse();
            }
            return Cast<float>(o);
        }
        /// <summary>
        /// Renders the conversion as Number(...) around the operand's own text, while getvalue
        /// itself goes through FloatParse or Cast.
        /// </summary>
        internal override void AsString(IndentedTextWriter w, XFunction.ToStringOptions options, IDictionary context) {
            w.Write("Number(");
            this[0].AsString(w, options, context);
            w.Write(")");
        }
        private static XElement XF(XElement operand) {
            return XFunc("Flt", operand);
        }
    }
}
