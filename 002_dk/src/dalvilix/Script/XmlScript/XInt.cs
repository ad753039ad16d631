/*
 * Converts one operand to an int for scripts. The static ConvertToInt overloads hold the rule and
 * are also used elsewhere; XChar, for example, reads its index through them. Strings are parsed as
 * floating point first, and other values go to Cast<int>.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml.Linq;
using dk.dalvilix.Util;

namespace dk.dalvilix.Script.XmlScript {
    /// <summary>
    /// Konvertere til/fra en streng
    /// </summary>
    public class XInt : XFunction {
        #region Constructors
        public XInt() { }
        public XInt(object op) { AddOperands(op); }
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
            if (Operands.Count != 1)
                throw new Exception("Int skal have et argument");
            return ConvertToInt(this[0].Get(context));
        }
        
        public static int ConvertToInt(Object val) {
            if (val is string) {
                // The parsed float is cast to int, which truncates toward zero: a string read as
                // 3.7 gives 3, and -3.7 gives -3.
                return (int)val.ToString().FloatParse();
            }
            return Cast<int>(val);
        }
        /// <summary>
        /// Whatever ConvertToInt throws for a value, the exception is swallowed and def is returned
        /// in its place.
        /// </summary>
        public static int ConvertToInt(Object val, int def) {
            try {
                return ConvertToInt(val);
            } catch {}
            return def;
        }

        internal override void AsString(IndentedTextWriter w, XFunction.ToStringOptions options, IDictionary context) {
            w.Write("(int)");
            this[0].AsString(w, options, context);
        }
        private static XElement XF(XElement operand) {
            return XFunc("Int", operand);
        }
        #endregion
    }
}
