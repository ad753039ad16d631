/*
 * String literal whose text is stored unchanged in Value; AsString writes it as a single-quoted
 * script literal, and XF builds its XML element.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;
using System.Collections;
using System.Xml.Linq;
using System.Drawing.Drawing2D;
using dk.dalvilix.Util;
using System.Windows.Forms;

using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace dk.dalvilix.Script.XmlScript
{
    public class XString : XConstant<string>
    {
        public XString()
        {
            // Value starts out null, so AsString on an unset instance writes '' because the
            // null-conditional skips the escaping.
            Value = null;
        }

        public XString(string val)
        {
            setval(val);
        }
        public override void setval(string val)
        {
            Value = val;
        }

        internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
        {
            // The value is wrapped in single quotes, with backslashes and quotes inside the text
            // escaped by a backslash.
            w.Write("'" + Value?.Replace("\\", "\\\\").Replace("'", "\\'") + "'");
        }
        public static XElement XF(string value)
        {
            // Null is routed to XNull.XF so it is written as a Null element rather than a String
            // one; an empty string still takes the String path.
            if (value == null)
            {
                return XNull.XF();
            }
            return XFunc("String",value);
        }
    }
}
