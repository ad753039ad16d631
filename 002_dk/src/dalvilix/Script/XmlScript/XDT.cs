/*
 * Turns its single operand into a DateTime. Strings are parsed with DateTime.Parse, which follows
 * the current culture and throws on text it cannot read. Any other value goes through the shared
 * Cast helper.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace dk.dalvilix.Script.XmlScript {
    public class XDT : XFunction {
        #region Constructors

        public XDT() { }
        public XDT(object op) { AddOperands(op); }

        #endregion

        public override string getoperandname(int i) {
            return i==0 ? "op" : null;
        }

        protected override object getvalue(IDictionary context) {
            // An operand count of zero, or of two or more, is rejected before anything is
            // evaluated.
            if (Operands.Count != 1)
                throw new Exception("DT skal have 1 argument");

            object s = this[0].Get(context);
            if (s is string) {
                return DateTime.Parse((string)s);
            }
            return Cast<DateTime>(s);
        }
        internal override void AsString(IndentedTextWriter w, XFunction.ToStringOptions options, IDictionary context) {
            w.Write("not implementet");
        }
    }
}
