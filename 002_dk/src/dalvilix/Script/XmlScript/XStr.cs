/*
 * Converts a value to a string for scripts. getvalue evaluates at most one operand, and the static
 * ConvertToString overloads do the conversion, which XChar also relies on. A string passes through
 * unchanged, and anything else is handed to Cast<string>.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace dk.dalvilix.Script.XmlScript {
    /// <summary>
    /// Konvertere til/fra en streng
    /// </summary>
    public class XStr : XFunction {
        #region Constructors
        public XStr() { }
        public XStr(object op) { AddOperands( op); }
        #endregion
        #region IParam Members

        public override string getoperandname(int i) {
            switch (i) {
                case 0: return "op";
            }
            return null;
        }

        #endregion
        #region IGetValue Members

        protected override object getvalue(IDictionary context) {
            // More than one operand is an error, but zero operands are allowed.
            if (Operands.Count > 1)
                throw new Exception("Str kan højst have et argument");
            object op;
            // With no operand the result is the empty string, matching the '' that AsString writes
            // for that case.
            if (Operands.Count == 0)
                op = "";
            else
                op = this[0].Get(context);
            return ConvertToString( op);
        }
        
        public static string ConvertToString(Object val) {
            if (val is string)
                return val as string;
            return Cast<string>(val);
        }
        /// <summary>
        /// Any exception raised by ConvertToString is caught, and def is returned instead.
        /// </summary>
        public static string ConvertToString(Object val, string def) {
            try {
            return ConvertToString(val);
            } catch {}
            return def;
        }

        #endregion
        #region IToString Members

        internal override void AsString(IndentedTextWriter w, XFunction.ToStringOptions options, IDictionary context) {
            if (Operands.Count == 0) {
                w.Write("''");
                return;
            }
            w.Write("new String(");
            this[0].AsString(w, options, context);
            w.Write(")");
        }

        #endregion
    }
}
