/*
 * Typed view over the untyped Val: setting Value stores into Val, and reading casts Val back to T.
 */
using System.Data.SqlClient;
using System.Drawing.Drawing2D;
using dk.dalvilix.Util;
using System.Windows.Forms;

using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace dk.dalvilix.Script.XmlScript
{
	public abstract class XConstant<T> : XConstant
	{ 
		public T Value
		{
			get {
				return (T)Val;
			}
			set
			{
				Val = value;
			}
		}
	}
}
