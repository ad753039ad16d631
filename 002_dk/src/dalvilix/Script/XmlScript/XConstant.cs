/*
 * Base for literal script values: reading an XML node passes its inner text to the subclass's
 * setval, which stores the parsed result in Val, and evaluation returns Val without using the
 * context.
 */
using System.Collections.Generic;

using System.Xml;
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
    public abstract class XConstant : XFunction
    {
        protected override void internalRead(XmlNode node, IDictionary context)
        {
            setval(node.InnerText);
        }
        public abstract void setval(string val);
        protected override object getvalue(IDictionary context)
        {
            return this.Val;
        }
        public object Val { get; set; } 

        /// <summary>
        /// Several subclasses override this to yield a string form instead of the raw stored
        /// object.
        /// </summary>
        protected override IEnumerable<object> GetHardCodedOperands() {
            yield return Val;
        }

    }
}
