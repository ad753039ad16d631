/*
 * Produces one char from a script operand. The source is evaluated against the context and turned
 * into a string by XStr, unless it is already a char. An optional second operand, converted with
 * XInt, picks which character to return. ConvertToChar is static, so other code can use the same
 * rule without building an XChar node.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace dk.dalvilix.Script.XmlScript {
    /// <summary>
    /// Konvertere til/fra en streng
    /// </summary>
    public class XChar : XFunction {
        #region Constructors
        public XChar() { }
        public XChar(Object source) { AddOperands(source); }
        /// <summary>
        /// The index operand is added after the source, so it always sits at position 1, as
        /// getoperandname expects.
        /// </summary>
        public XChar(Object source, Object index) : this(source) { AddOperands(index); }
        #endregion
        #region IParam Members

        public override string getoperandname(int i) {
            switch (i) {
                case 0: return "source";
                case 1: return "index";
            }
            return null;
        }

        #endregion
        #region IGetValue Members

        protected Object GetSource(IDictionary context) { return Operands.Count == 0 ? null : this[0].Get(context); }
        /// <summary>
        /// With no index operand, the first character is used.
        /// </summary>
        protected int GetIndex(IDictionary context) { return Operands.Count > 1 ? XInt.ConvertToInt(this[1].Get(context)) : 0; }

        protected override object getvalue(IDictionary context) {
            if (Operands.Count > 2)
                throw new Exception("Char kan højst have to argument");
            Object val = GetSource(context);
            int idx = GetIndex(context);
            return ConvertToChar(val, idx);
        }
        public static char ConvertToChar(Object val) {
            return ConvertToChar(val, 0);
        }
        /// <summary>
        /// A char source is returned as is and idx is ignored. A null or empty string gives '\0'
        /// before any indexing. Otherwise an idx outside the string throws: "abc" with idx 1 gives
        /// 'b', and with idx 3 it throws.
        /// </summary>
        public static char ConvertToChar(Object val, int idx) {
            if (val is Char)
                return (char)val;
            string s = XStr.ConvertToString(val);
            // Specialecasen nul længde streng skal returnerer \0
            if (String.IsNullOrEmpty(s))
                return '\0';
            // alle andre indexeres direkte
            return s[idx];
        }

        #endregion
        #region IToString Members

        internal override void AsString(IndentedTextWriter w, XFunction.ToStringOptions options, IDictionary context) {
            if (Operands.Count == 0) {
                w.Write("''");
                return;
            }
            w.Write("new Char(");
            this[0].AsString(w, options, context);
            w.Write(")");
        }

        #endregion
    }
}
