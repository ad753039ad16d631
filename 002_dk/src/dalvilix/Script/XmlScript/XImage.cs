using System;
using System.Collections.Generic;
using System.Drawing;

using System.Data.SqlClient;
using System.Collections;
using System.Drawing.Drawing2D;
using dk.dalvilix.Util;
using System.Windows.Forms;
using System.IO;

using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace dk.dalvilix.Script.XmlScript
{
	/// <summary>
	/// Image literal carried as base64 of the image bytes in the image's own raw format (PNG for an
	/// image made in memory).
	/// </summary>
	public class XImage : XConstant<Image>
	{
		public XImage() { }

		public XImage(Image val) {
			this.Value = val;
		}

		public override void setval(string val)
		{
			var mem = new MemoryStream(Convert.FromBase64String(val));
			// The stream is left open because GDI+ reads the image from it lazily.
			this.Value = Image.FromStream(mem);
		}

		internal override void AsString(IndentedTextWriter w, ToStringOptions options, IDictionary context)
		{
			w.Write("not implementet");
		}

		override protected IEnumerable<object> GetHardCodedOperands()
		{
			MemoryStream mem = new MemoryStream();
			// Saving in RawFormat keeps the original encoding, e.g. PNG stays PNG; an image made in
			// memory has no encoder for its raw format and is saved as PNG.
			Value.Save(mem, Value.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.MemoryBmp) ? System.Drawing.Imaging.ImageFormat.Png : Value.RawFormat);
			yield return Convert.ToBase64String(mem.ToArray());
		}
	}
}
