using System.CodeDom.Compiler;
using System.Xml.XPath;
using System.Windows.Forms;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;	
