/*
 * Tests client-side models without starting processes. Project XML is wrapped in a
 * GetSentinelProjects root, then read into SentinelProjectType through Projects and Read. A
 * project's tool is placed on a ToolPanel, SQI tokens are parsed, SQIHelper answers are built and
 * read back, and a hentydernroptioner reply is read into YdernrOptioner. Kol is a fully filled
 * project and Bare holds only a name, so the tests can check both full and sparse input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using dk.dalvilix.Script.XmlScript;
using dk.dalvilix.sentinel.Models.SentinelSchema;
using Sentinel.Interfaces.SQI;
using SentinelLib.Messages;
using SentinelLib.ToolPanel;
using Xunit;

namespace Sentinel.Tests
{
	public class ModelTests
	{
		/// <summary>
		/// Kol carries every part the tests read: names, description, start and end dates, one
		/// synch rule and one tool named KOL-tjek.
		/// </summary>
		const string Kol = "<Project><SentinelProject><ProjectDefinition><ProjectName>KOL2020</ProjectName><ProjectVisibleName>KOL-projekt</ProjectVisibleName>"
			+ "<ProjectDescription>Om KOL</ProjectDescription><ProjectStart>2020-01-01</ProjectStart><ProjectEnd>2020-12-31</ProjectEnd></ProjectDefinition>"
			+ "<SynchRules><SynchRule><S_Id>12</S_Id><Description>Spirometri</Description></SynchRule></SynchRules>"
			+ "<ClientExt><Tools><Tool><Name>KOL-tjek</Name></Tool></Tools></ClientExt></SentinelProject></Project>";
		/// <summary>
		/// Bare holds only ProjectName, so the visible name falls back to it and the rules and
		/// client extension read as null.
		/// </summary>
		const string Bare = "<Project><SentinelProject><ProjectDefinition><ProjectName>DM</ProjectName></ProjectDefinition></SentinelProject></Project>";

		// As the projects message and the getprojects reply are read.
		static List<XmlElement> Projects(string xml, string list)
		{
			XmlDocument doc = new XmlDocument();
			// The extra root lets several lists, such as RegisteredProjects and
			// NotRegisteredProjects, load side by side from one string.
			doc.LoadXml("<GetSentinelProjects>" + xml + "</GetSentinelProjects>");
			// A list that is absent gives an empty list, not null, and the project-list test
			// relies on that for DefinedProjects.
			return doc.DocumentElement.SelectNodes(list + "/Project/SentinelProject").Cast<XmlElement>().ToList();
		}

		static SentinelProjectType Read(string project)
		{
			// Single throws unless exactly one project is present, and each read gets a fresh
			// Context.
			return Projects("<RegisteredProjects>" + project + "</RegisteredProjects>", "RegisteredProjects").Select(e => SentinelProjectType.Create(e, new SubContext(new Context()))).Single();
		}

		[Fact]
		public void ASentinelProjectGivesItsNamesDatesRulesAndToolsAndMissingPartsGiveNull()
		{
			SentinelProjectType p = Read(Kol);
			Assert.Equal(new[] { "KOL2020", "KOL-projekt", "Om KOL" }, new[] { p.ProjectName, p.ProjectNameToShow, p.ProjectDescription });
			Assert.Equal(new DateTime(2020, 1, 1), p.ProjectStart);
			Assert.Equal(new DateTime(2020, 12, 31), p.ProjectEnd);
			// The one rule formats as its S_Id, a colon and its description, giving "12:
			// Spirometri".
			Assert.Equal("12: Spirometri", p.SynchRules.Get().Select(r => r.S_Id + ": " + r.Description).Single());
			Assert.Equal("KOL-tjek", p.ClientExt.Get().Tools.Get().Single().Name);

			SentinelProjectType bare = Read(Bare);
			Assert.Equal("DM", bare.ProjectNameToShow);
			Assert.Null(bare.SynchRules.Get());
			Assert.Null(bare.ClientExt.Get());
		}

		[Fact]
		public void AToolOnTheToolPanelHearsUserAndPatientOnThePanelsThreadAndGoesByName()
		{
			// The using block disposes the panel even when an assertion fails.
			using (ToolPanel panel = new ToolPanel())
			{
				panel.ShowLeft = false;
				var tool = Read(Kol).ClientExt.Get().Tools.Get().Single().CreateTool(new Context());
				panel.AddTool(tool);
				Thread seen = null;
				bool invokeRequired = true;
				ManualResetEvent done = new ManualResetEvent(false);
				// User and patient changes are queued onto the tool thread. The final queued
				// action sets done, and the test relies on queued actions running in order, so the
				// tool text already reflects both changes.
				foreach (IUserAware t in panel.Tools.OfType<IUserAware>())
					panel.DoInToolThread(() => t.UserChanged("012345", "AB"));
				foreach (IPatientAware t in panel.Tools.OfType<IPatientAware>())
					panel.DoInToolThread(() => t.PatientChanged("0101011234"));
				// NotSame shows the work ran off the test thread. InvokeRequired being false there
				// shows that thread is the one the tool's handle belongs to.
				panel.DoInToolThread(() => { seen = Thread.CurrentThread; invokeRequired = tool.InvokeRequired; done.Set(); });
				Assert.True(done.WaitOne(5000));
				Assert.NotSame(Thread.CurrentThread, seen);
				Assert.False(invokeRequired);
				// The expected text is the tool name, then user and initials, then the patient
				// after " / ".
				Assert.Equal("KOL-tjek: 012345 AB / 0101011234", tool.Text);

				// The tool is removed by its Name, after which the panel must hold no tools.
				panel.RemoveTool("KOL-tjek");
				Assert.Empty(panel.Tools);
			}
		}

		[Fact]
		public void AnSqiTokenGivesItsNameAndParametersAndMalformedOnesAreRefused()
		{
			// %3B decodes to ";", so rapportnavn reads "A;B". "Antal" is read back as "antal", so
			// parameter names match regardless of case. A missing SystemName returns the given
			// default.
			SQIToken t = SQIToken.Parse("Hent_Rapport_Info?rapportnavn=A%3BB&Antal=3");
			Assert.Equal(SQIHelper.Hent_Rapport_Info, t.TokenName);
			Assert.Equal("A;B", t.ParamValue<string>("rapportnavn", ""));
			Assert.Equal(3, t.ParamValue("antal", 0));
			Assert.Equal("Medicare", t.ParamValue("SystemName", "Medicare"));

			// Null and empty are not parsed, because FormatException is expected only for
			// non-blank input. A space in the name and a parameter without "=" must throw. All
			// four must be refused by every classifier.
			foreach (string bad in new[] { null, "", "Vis Rapport", "VisRapport?rapportnavn" })
			{
				if (!string.IsNullOrWhiteSpace(bad))
					Assert.Throws<FormatException>(() => SQIToken.Parse(bad));
				Assert.False(SQIHelper.IsClientRequest("", "", "", "", "", bad) || SQIHelper.IsClientKommando("", "", "", "", "", bad) || SQIHelper.IsServerKommando("", "", "", "", "", bad));
			}
			Assert.True(SQIHelper.IsClientRequest("", "", "", "", "", "Hent_Projekter"));
			Assert.True(SQIHelper.IsClientKommando("", "", "", "", "", "TilmeldProjekt?projektnavn=KOL2020"));
			// A client command is not also a server command; GenberegnRegler is a server command.
			Assert.False(SQIHelper.IsServerKommando("", "", "", "", "", "TilmeldProjekt?projektnavn=KOL2020"));
			Assert.True(SQIHelper.IsServerKommando("", "", "", "", "", "GenberegnRegler"));

			// The report answer's command goes back through udfoerKommando.
			XmlDocument info = new XmlDocument();
			// Splitting on ";" gives "Diabetes & KOL" and an empty string. A single Rapport node
			// is expected, and the ampersand must survive XML escaping into a Kommando that parses
			// back to the same name.
			info.LoadXml(SQIHelper.CreateRapportInfoResponse("id", null, "db", "012345", "AB", "", "Diabetes & KOL;".Split(';')));
			SQIToken vis = SQIToken.Parse(info.SelectSingleNode("SQISvar/Rapporter/Rapport/Kommando").InnerText);
			Assert.Equal(SQIHelper.Kommando_VisRapport, vis.TokenName);
			Assert.Equal("Diabetes & KOL", vis.ParamValue(SQIHelper.Kommando_VisRapport_Param_RapportNavn, ""));
			Assert.Single(info.SelectNodes("//Rapport"));
		}

		[Fact]
		public void YdernrOptionerReadsAnHentydernroptionerReply()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<hentydernroptioner><ydernr>012345</ydernr><benyttersentinel>true</benyttersentinel><reduceretdata>false</reduceretdata>"
				+ "<reduceretdatasidstaendret>2021-03-04T05:06:07</reduceretdatasidstaendret><reduceretdatasidstaendretaf>AB</reduceretdatasidstaendretaf>"
				+ "<lokaldatabasesidstslettetigang>true</lokaldatabasesidstslettetigang><lokaldatabasesidstslettetprogress>0.5</lokaldatabasesidstslettetprogress><praksissamtykke/></hentydernroptioner>");
			YdernrOptioner o = new YdernrOptioner();
			// lokaldatabasesidstslettet is absent and praksissamtykke is empty, and both are
			// expected to read as null.
			o.Read(doc.DocumentElement);
			Assert.Equal("012345", o.Ydernr);
			Assert.True(o.BenytterSentinel);
			Assert.False(o.ReduceretData);
			// DateTime equality ignores Kind, so only the written date and time are compared.
			Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7), o.ReduceretDataSidstAendret);
			Assert.Equal("AB", o.ReduceretDataSidstAendretAf);
			Assert.True(o.LokalDatabaseSidstSlettetIgang);
			Assert.Equal(0.5, o.LokalDatabaseSidstSlettetProgress);
			Assert.Null(o.LokalDatabaseSidstSlettet);
			Assert.Null(o.PraksisSamtykke);
		}

		[Fact]
		public void SqiHelperBuildsAProjectListTheJournalCanRead()
		{
			// DefinedProjects is absent from this string, so the defined list passed below is
			// empty.
			string xml = "<RegisteredProjects>" + Kol + "</RegisteredProjects><NotRegisteredProjects>" + Bare + "</NotRegisteredProjects>";
			XmlDocument svar = new XmlDocument();
			// The arguments are the id, then the not-registered, registered and defined lists,
			// then the yder number and initials.
			svar.LoadXml(SQIHelper.CreateProjektListe("a1", Projects(xml, "NotRegisteredProjects"), Projects(xml, "RegisteredProjects"), Projects(xml, "DefinedProjects"), "012345", "AB"));
			// One XPath checks the asynkId and both identifiers together.
			XmlNode p = svar.SelectSingleNode("SQISvar[@asynkId='a1']/Projekter[Ydernr='012345'][Initialer='AB']");
			Assert.Equal("KOL-projekt", p.SelectSingleNode("Tilmeldte/Projekt[Navn='KOL2020']/VisningsNavn").InnerText);
			// Unspecified mode keeps the date as written, so it compares equal to a plain
			// DateTime.
			Assert.Equal(new DateTime(2020, 12, 31), XmlConvert.ToDateTime(p.SelectSingleNode("Tilmeldte/Projekt/Slut").InnerText, XmlDateTimeSerializationMode.Unspecified));
			Assert.Equal("DM", p.SelectSingleNode("IkkeTilmeldte/Projekt/Navn").InnerText);
			Assert.Empty(p.SelectNodes("Definerede/*"));

			XmlDocument fejl = new XmlDocument();
			// A null id with code 30 must still give a readable error answer.
			fejl.LoadXml(SQIHelper.CreateErrorResponse(null, 30, SQIHelper.Error_Unknown_Request));
			Assert.Equal("30", fejl.SelectSingleNode("SQISvar/Fejl/Kode").InnerText);
		}
	}
}
