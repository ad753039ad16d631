/*
 * Float literal whose text is turned into Value by DivUtil.FloatParse; evaluation returns that
 * float through the base class.
 */
using System.Collections.Generic;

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
    public class XFloat : XConstant<float>
    {
        public XFloat()
        {
        }

        public XFloat(string value)
        {
            setval(value);
        }
        public XFloat(float val)
        {
            Value = val;
        }

        /// <summary>
        /// Parsing is left entirely to DivUtil.FloatParse, so the accepted decimal separator and
        /// the behavior on bad text come from that helper.
        /// </summary>
        public override void setval(string val)
        {
            Value = DivUtil.FloatParse(val);
        }

        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            w.Write("not implementet");
        }
    }
}
