// Stand-in for the maker's plain HTTP report services, which cannot be had: the session id service
// (sessionsid.php), the report token URL a server script hands GetReportLogin (rapporttoken.php) and
// the direct-link service (direkte_link.php) that opens a report or, for a token without a report
// name, lists the reports. Reports are the *.html files of one folder. Listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using dk.dalvilix.Cryptography;

namespace ReportService
{
	public class ReportServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly string folder;
		readonly HashSet<string> issued = new HashSet<string>();

		public ReportServer(int port, string folder)
		{
			this.folder = folder;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext cx;
				try { cx = listener.GetContext(); }
				catch (Exception) { return; }   // stopped
				string type = "text/plain";
				string body;
				try
				{
					switch (Path.GetFileName(cx.Request.Url.AbsolutePath))
					{
						case "sessionsid.php":
						case "rapporttoken.php":
							body = Guid.NewGuid().ToString("N");
							lock (issued) issued.Add(body);
							break;
						case "direkte_link.php":
							body = Link(cx.Request.QueryString["token"], ref type);
							break;
						default:
							cx.Response.StatusCode = 404;
							body = "Ukendt adresse";
							break;
					}
				}
				catch (Exception e)
				{
					cx.Response.StatusCode = 400;
					body = e.Message;
				}
				byte[] data = Encoding.UTF8.GetBytes(body);
				cx.Response.ContentType = type + "; charset=utf-8";
				cx.Response.OutputStream.Write(data, 0, data.Length);
				cx.Response.Close();
			}
		}

		/// <summary>
		/// The rapport token holds dbid, ydernr, initialer, token, session id, cpr and report name,
		/// one per line; the session id must be one this service gave out.
		/// </summary>
		string Link(string token, ref string type)
		{
			string[] f = CryptUtils.Decrypt(token).Split('\n');
			lock (issued)
				if (!issued.Contains(f[4]))
					throw new InvalidOperationException("Ukendt session");
			if (f[6] == "")
				return string.Join("\n", Directory.GetFiles(folder, "*.html").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n));
			type = "text/html";
			return File.ReadAllText(Path.Combine(folder, Path.GetFileName(f[6]) + ".html"));
		}

		public void Dispose()
		{
			listener.Close();
		}

		/// <summary>ReportService.exe [port (8095)] [report folder (Rapporter)]</summary>
		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8095;
			using (new ReportServer(port, args.Length > 1 ? args[1] : "Rapporter"))
			{
				Console.WriteLine("ReportService on http://127.0.0.1:" + port + "/");
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
