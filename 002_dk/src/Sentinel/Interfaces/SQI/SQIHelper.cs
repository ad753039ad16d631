/*
 * Sorts SQI tokens into client requests, client commands and server commands by the parsed token
 * name alone, and builds the XML answers the client returns. Every builder starts from Response,
 * which makes a fresh document whose root carries the asynkId. The builder fills the returned
 * content element and then serializes the whole document through OwnerDocument. The report
 * builders chain: the menu calls the infos builder with null details, and the info builder filters
 * names before calling it too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using dk.dalvilix.sentinel.Models.SentinelSchema;
using dk.dalvilix.Util;

namespace Sentinel.Interfaces.SQI
{
	/// <summary>
	/// The SQI names the client knows and the answers it gives the journal. Every answer is
	/// <c>&lt;SQISvar asynkId="…"&gt;</c> holding one of:
	/// <code>
	/// &lt;Fejl&gt;&lt;Kode/&gt;&lt;Tekst/&gt;&lt;/Fejl&gt;
	/// &lt;Projekter&gt;&lt;Ydernr/&gt;&lt;Initialer/&gt;&lt;Tilmeldte&gt;&lt;Projekt&gt;&lt;Navn/&gt;&lt;VisningsNavn/&gt;&lt;Beskrivelse/&gt;&lt;Start/&gt;&lt;Slut/&gt;&lt;/Projekt&gt;…&lt;/Tilmeldte&gt;&lt;IkkeTilmeldte&gt;…&lt;/IkkeTilmeldte&gt;&lt;Definerede&gt;…&lt;/Definerede&gt;&lt;/Projekter&gt;
	/// &lt;Rapporter&gt;&lt;DbId/&gt;&lt;Ydernr/&gt;&lt;Initialer/&gt;&lt;Cpr/&gt;&lt;Rapport&gt;&lt;Navn/&gt;&lt;Kommando/&gt;&lt;/Rapport&gt;…&lt;/Rapporter&gt;
	/// </code>
	/// The menu leaves DbId … Cpr empty. Kommando is the VisRapport token that opens the report through udfoerKommando; dates are XML dates.
	/// </summary>
	public static partial class SQIHelper
	{
		public const string Hent_Projekter = "Hent_Projekter";
		public const string Hent_Rapport_Menu = "Hent_Rapport_Menu";
		public const string Hent_Rapport_Liste = "Hent_Rapport_Liste";
		public const string Hent_Rapport_Info = "Hent_Rapport_Info";
		public const string Kommando_VisRapport = "VisRapport";
		public const string Kommando_VisRapport_Param_RapportNavn = "rapportnavn";
		public const string Kommando_TilmeldProjekt = "TilmeldProjekt";
		public const string Kommando_FrameldProjekt = "FrameldProjekt";
		public const string Kommando_FrameldProjekt_Param_ProjektNavn = "projektnavn";
		public const string Error_Unknown_Request = "Ukendt forespørgsel";

		static readonly string[] ClientRequests = { Hent_Projekter, Hent_Rapport_Menu, Hent_Rapport_Liste, Hent_Rapport_Info };
		static readonly string[] ClientKommandoer = { Kommando_VisRapport, Kommando_TilmeldProjekt, Kommando_FrameldProjekt };

		public static bool IsClientRequest(string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer, string cpr, string kode)
		{
			// Only kode is read; the other parameters are ignored. A malformed token gives null
			// from NameOf, which neither array contains, so the answer is false.
			return ClientRequests.Contains(NameOf(kode));
		}

		public static bool IsClientKommando(string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer, string cpr, string kode)
		{
			return ClientKommandoer.Contains(NameOf(kode));
		}

		/// <summary>
		/// Any other well-formed token: the local server judges its own commands.
		/// </summary>
		public static bool IsServerKommando(string ydernr, string initialer, string egenlaegeydernr, string egenlaegeinitialer, string cpr, string kode)
		{
			string name = NameOf(kode);
			// The null check keeps a malformed token from counting as a server command, so such a
			// token is rejected by all three checks.
			return name != null && !ClientRequests.Contains(name) && !ClientKommandoer.Contains(name);
		}

		static string NameOf(string kode)
		{
			// Only FormatException becomes null; any other exception from the parse reaches the
			// caller.
			try { return SQIToken.Parse(kode).TokenName; }
			catch (FormatException) { return null; }
		}

		public static string CreateErrorResponse(string asynkId, int code, string text)
		{
			XmlElement fejl = Response(asynkId, "Fejl");
			fejl.AddE("Kode", code.ToString());
			fejl.AddE("Tekst", text);
			// Serializes the owner document rather than fejl, so the SQISvar root and its asynkId
			// are included.
			return fejl.OwnerDocument.OuterXml;
		}

		public static string CreateProjektListe(string asynkId, List<XmlElement> notRegistered, List<XmlElement> registered, List<XmlElement> defined, string ydernr, string initialer)
		{
			XmlElement svar = Response(asynkId, "Projekter");
			svar.AddE("Ydernr", ydernr);
			svar.AddE("Initialer", initialer);
			// Element order is Tilmeldte, IkkeTilmeldte, Definerede, which differs from the
			// parameter order: registered comes first although notRegistered is the earlier
			// argument.
			AddProjekter(svar.AddE("Tilmeldte"), registered);
			AddProjekter(svar.AddE("IkkeTilmeldte"), notRegistered);
			AddProjekter(svar.AddE("Definerede"), defined);
			return svar.OwnerDocument.OuterXml;
		}

		static void AddProjekter(XmlElement parent, List<XmlElement> projects)
		{
			// Each element is turned into a SentinelProjectType before its fields are copied; a
			// null projects list makes Select throw ArgumentNullException.
			foreach (SentinelProjectType p in projects.Select(e => SentinelProjectType.Create(e, null)))
			{
				XmlElement e = parent.AddE("Projekt");
				e.AddE("Navn", p.ProjectName);
				e.AddE("VisningsNavn", p.ProjectNameToShow);
				e.AddE("Beskrivelse", p.ProjectDescription);
				e.AddE("Start", ComUtil.ToText(p.ProjectStart));
				e.AddE("Slut", ComUtil.ToText(p.ProjectEnd));
			}
		}

		/// <summary>The reports named, without the caller's details.</summary>
		public static string CreateRapportMenuResponse(string asynkId, IEnumerable<string> rapporter)
		{
			// AddE is still called for DbId, Ydernr, Initialer and Cpr with null, so the menu and
			// info answers share one shape.
			return CreateRapportInfosResponse(asynkId, rapporter, null, null, null, null);
		}

		/// <summary>The reports named (none for null), with the caller's details.</summary>
		public static string CreateRapportInfosResponse(string asynkId, IEnumerable<string> rapporter, string dbid, string ydernr, string initialer, string cpr)
		{
			XmlElement svar = Response(asynkId, "Rapporter");
			svar.AddE("DbId", dbid);
			svar.AddE("Ydernr", ydernr);
			svar.AddE("Initialer", initialer);
			svar.AddE("Cpr", cpr);
			// A null rapporter gives the details with no Rapport elements; a null name inside it
			// makes EscapeDataString throw.
			foreach (string navn in rapporter ?? new string[0])
			{
				XmlElement r = svar.AddE("Rapport");
				r.AddE("Navn", navn);
				// Example: navn "Min rapport" gives Kommando
				// "VisRapport?rapportnavn=Min%20rapport", while Navn keeps the name unescaped.
				r.AddE("Kommando", Kommando_VisRapport + "?" + Kommando_VisRapport_Param_RapportNavn + "=" + Uri.EscapeDataString(navn));
			}
			return svar.OwnerDocument.OuterXml;
		}

		/// <summary>The reports asked for by name (blanks dropped), limited to rapportliste when it is given.</summary>
		public static string CreateRapportInfoResponse(string asynkId, IEnumerable<string> rapportliste, string dbid, string ydernr, string initialer, string cpr, string[] rapporter)
		{
			// Evaluated lazily, so names are trimmed and filtered only when
			// CreateRapportInfosResponse enumerates them; a null rapporter throws here, and a null
			// element throws at Trim.
			IEnumerable<string> navne = rapporter.Select(r => r.Trim()).Where(r => r != "");
			// Intersect keeps navne's order, drops duplicates and compares case-sensitively, while
			// without a list duplicates stay. Example: rapporter {" A ", "", "B", "A"} with
			// rapportliste {"A"} gives one A; with null it gives A, B, A.
			return CreateRapportInfosResponse(asynkId, rapportliste == null ? navne : navne.Intersect(rapportliste), dbid, ydernr, initialer, cpr);
		}

		static XmlElement Response(string asynkId, string content)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.AddE("SQISvar");
			// A null asynkId becomes an empty attribute, not a missing one.
			root.SetAttribute("asynkId", asynkId ?? "");
			return root.AddE(content);
		}
	}
}
