/*
 * Script function that turns its one operand into a bool: getvalue evaluates that operand against
 * the context and passes the result to ConvertValue, which parses strings and casts anything else.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Drawing.Drawing2D;
using dk.dalvilix.Util;
using System.Windows.Forms;

using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace dk.dalvilix.Script.XmlScript
{
    public class XBool : XFunction
    {
        public XBool()
        {

        }
        public XBool(object op)
        {
            AddOperands(op);
        }

        /// <summary>
        /// The single operand slot is named "op" at index 0; any other index yields null.
        /// </summary>
        public override string getoperandname(int i)
        {
            if (i == 0)
            {
                return "op";
            }
            return null;
        }


        protected override object getvalue(IDictionary context)
        {
            // Exactly one operand is required.
            if (Operands.Count != 1)
            {
                throw new Exception("Bool skal have et argument");
            }
            return ConvertValue(this[0].Get(context));
        }

        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            w.Write("not implementet");
        }

        /// <summary>
        /// Strings go through Boolean.Parse, which accepts "true" or "false" in any case and throws
        /// FormatException for other text such as "1"; a null value is not a string, so it falls
        /// through to the cast.
        /// </summary>
        internal static bool ConvertValue(object val)
        {
            if (val is string)
            {
                return Boolean.Parse((string)val);
            }
            return XFunction.Cast<bool>(val);
        }
    }
}
