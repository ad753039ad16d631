/*
 * Resolves a type name, given as a script operand, to a System.Type through Type.GetType.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;

namespace dk.dalvilix.Script.XmlScript {
    public class XType : XFunction {
        #region IParam Members

        public override string getoperandname(int i) {
            switch (i) {
                case 0: return "typename";
            }
            return null;
        }

        #endregion
        #region Constructors
        public XType() { }
        public XType(object typename) { AddOperands(typename); }
        /// <summary>
        /// Stores the assembly-qualified name, so the lookup can also find types outside the
        /// executing assembly and mscorlib.
        /// </summary>
        public XType(Type type) { AddOperands(type.AssemblyQualifiedName); }
        #endregion

        protected override object getvalue(IDictionary context) {
            // Only the first operand is read, and any extra operands are ignored.
            if (Operands.Count < 1)            
                throw new Exception("Type skal have mindst have 1 argument (navnet på typen)");

            // The operand must evaluate to a string or the cast throws. Type.GetType returns null
            // when the name cannot be resolved.
            return GetType((string)this[0].Get(context));
        }
        
        public static Type GetType(string typename) {
            return Type.GetType(typename);
        }
        internal override void AsString(IndentedTextWriter w, XFunction.ToStringOptions options, IDictionary context) {
            w.Write("not implementet");
        }
    }
}
