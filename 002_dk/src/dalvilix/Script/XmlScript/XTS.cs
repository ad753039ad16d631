/*
 * Turns one operand into a TimeSpan. Strings go through TimeSpan.Parse, and any other value is
 * unboxed directly, so it must already be a TimeSpan.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using dk.dalvilix.Util;

namespace dk.dalvilix.Script.XmlScript {
    public class XTS : XFunction {

        #region Constructors
        public XTS() { }
        public XTS(object op) { AddOperands(op); }
        #endregion
        public override string getoperandname(int i) {
            return i == 0 ? "op" : null;
        }

        protected override object getvalue(IDictionary context) {
            if (Operands.Count != 1)
                throw new Exception("TS skal have 1 argument");

            object s = this[0].Get(context);
            if (s is string) {
                return TimeSpan.Parse((string)s);
            }
            // Unlike the other converters, this one does not use Cast. A null, or a value of any
            // other type, throws on the unboxing cast.
            return (TimeSpan)s;
        }
        internal override void AsString(IndentedTextWriter w, XFunction.ToStringOptions options, IDictionary context) {
            w.Write("not implementet");
        }

    }
}
