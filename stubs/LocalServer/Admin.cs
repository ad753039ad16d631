// Part of the local server stand-in: what the client's administration window asks and changes. The
// practices' enrolments live in SynkYdernr (one row per practice and synchronisation rule of a project,
// Tilmeldt 1 when enrolled) beside the rules (SynkRegel) and the practice options (PraksisOption), all
// filled from Projects.xml at start. getprojects, the rule queries and hentydernroptioner answer from
// them; setProject/subProject, aendreregeltilmelding, gempraksissamtykke and the other option commands
// change them and send the matching notice back. The registrations (Triggers.cs) give the waiting,
// answered (Besvaret > 0) and deleted (Besvaret < 0) lists and the previews. SyncronizeWithCentralServer
// stands in for the central synchronisation: it stores the time as the server property LastUpdate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using dk.dalvilix.Util;
using dk.welvelio.Communication;
using dk.welvelio.Property;
using Mono.Data.Sqlite;

namespace LocalServer
{
    public partial class ServerInterface
    {
        /// <summary>Fills SynkRegel, SynkYdernr and PraksisOption from the data file.</summary>
        static void Seed(SqliteConnection db)
        {
            XmlElement data = Data();
            foreach (XmlElement project in data.SelectNodes("GetSentinelProjects/*/Project"))
                foreach (XmlElement rule in project.SelectNodes("SentinelProject/SynchRules/SynchRule"))
                {
                    Execute(db, "INSERT INTO SynkRegel (S_Id, Navn, Beskrivelse) VALUES (@id, @navn, @beskrivelse)", new Dictionary<string, object>
                        { { "@id", int.Parse(Text(rule, "S_Id")) }, { "@navn", Text(rule, "Description") }, { "@beskrivelse", Text(project, "SentinelProject/ProjectDefinition/ProjectDescription") } });
                    foreach (XmlElement praksis in data.SelectNodes("Praksis"))
                        Execute(db, "INSERT INTO SynkYdernr (Regel_Id, Ydernr, Tilmeldt) VALUES (@id, @ydernr, @tilmeldt)", new Dictionary<string, object>
                            { { "@id", int.Parse(Text(rule, "S_Id")) }, { "@ydernr", Text(praksis, "ydernr") }, { "@tilmeldt", project.ParentNode.Name == "RegisteredProjects" ? 1 : 0 } });
                }
            foreach (XmlElement option in data.SelectNodes("Praksis/*[name()!='ydernr']"))
                SetOption(db, Text(option.ParentNode, "ydernr"), option.Name, option.InnerText);
        }

        static void SetOption(SqliteConnection db, string ydernr, string name, object value)
        {
            var args = new Dictionary<string, object> { { "@ydernr", ydernr }, { "@navn", name }, { "@vaerdi", value is DateTime ? ((DateTime)value).ToString("s") : value is bool ? ((bool)value ? "true" : "false") : value } };
            lock (db)
                if (Execute(db, "UPDATE PraksisOption SET Vaerdi = @vaerdi WHERE Ydernr = @ydernr AND Navn = @navn", args) == 0)
                    Execute(db, "INSERT INTO PraksisOption (Ydernr, Navn, Vaerdi) VALUES (@ydernr, @navn, @vaerdi)", args);
        }

        /// <summary>The practice's options as the children of a hentydernroptioner reply.</summary>
        XmlNodeList Options(string ydernr)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement options = doc.AddE("Praksis");
            options.AddE("ydernr").InnerText = ydernr;
            lock (db)
                using (SqliteCommand cmd = Command(db, "SELECT Navn, Vaerdi FROM PraksisOption WHERE Ydernr = @ydernr", new Dictionary<string, object> { { "@ydernr", ydernr } }))
                using (SqliteDataReader r = cmd.ExecuteReader())
                    while (r.Read()) options.AddE(r.GetString(0)).InnerText = Convert.ToString(r.GetValue(1));
            return options.ChildNodes;
        }

        static int[] Rules(XmlNode project)
        {
            return project.SelectNodes("SentinelProject/SynchRules/SynchRule/S_Id").Cast<XmlNode>().Select(n => int.Parse(n.InnerText)).ToArray();
        }

        /// <summary>Sets Tilmeldt on the practice's rows of the rules (made when missing).</summary>
        void Enrol(string ydernr, IEnumerable<int> rules, bool tilmeldt)
        {
            foreach (int rule in rules)
            {
                var args = new Dictionary<string, object> { { "@id", rule }, { "@ydernr", ydernr }, { "@tilmeldt", tilmeldt ? 1 : 0 } };
                lock (db)
                    if (Execute(db, "UPDATE SynkYdernr SET Tilmeldt = @tilmeldt WHERE Regel_Id = @id AND Ydernr = @ydernr", args) == 0)
                        Execute(db, "INSERT INTO SynkYdernr (Regel_Id, Ydernr, Tilmeldt) VALUES (@id, @ydernr, @tilmeldt)", args);
            }
        }

        bool Enrolled(string ydernr, XmlNode project)
        {
            var args = new Dictionary<string, object> { { "@ydernr", ydernr } };
            int[] rules = Rules(project);
            for (int i = 0; i < rules.Length; i++) args["@r" + i] = rules[i];
            lock (db)
                using (SqliteCommand cmd = Command(db, "SELECT COUNT(*) FROM SynkYdernr WHERE Ydernr = @ydernr AND Slettet = 0 AND Tilmeldt = 1 AND Regel_Id IN ("
                    + string.Join(", ", args.Keys.Skip(1)) + ")", args))
                    return rules.Length > 0 && (long)cmd.ExecuteScalar() > 0;
        }

        /// <summary>The data file's projects (GetSentinelProjects), each under RegisteredProjects or NotRegisteredProjects by the practice's enrolment.</summary>
        XmlNodeList Projects(string ydernr)
        {
            XmlElement all = (XmlElement)Data().SelectSingleNode("GetSentinelProjects");
            foreach (XmlElement project in all.SelectNodes("*/Project").Cast<XmlElement>().ToList())
                all[Enrolled(ydernr, project) ? "RegisteredProjects" : "NotRegisteredProjects"].AppendChild(project);
            return all.ParentNode.SelectNodes("GetSentinelProjects");
        }

        /// <summary>A list message of the practice's registrations matching the condition, with the command's filters.</summary>
        string List(string name, XmlElement command, string condition)
        {
            var filter = new Dictionary<string, object> { { "@Ydernr", Text(command, "ydernr") }, { "@Initialer", Text(command, "initialer") },
                { "@Cpr", Text(command, command["cprnr"] != null ? "cprnr" : "cpr") } };
            XmlDocument answer = ComUtil.makeSimpleCommand(name);
            XmlElement list = answer.DocumentElement.AddE("WaitingProjects");
            foreach (XmlNode p in Registrations(condition + " AND Ydernr = @Ydernr AND (@Initialer = '' OR Initialer = @Initialer) AND (@Cpr = '' OR Cpr = @Cpr)", filter))
            {
                string project = Text(p, "SentinelProject/ProjectDefinition/ProjectName");
                XmlNode known = Data().SelectSingleNode("GetSentinelProjects/*/Project[SentinelProject/ProjectDefinition/ProjectName='" + project.Replace("'", "") + "']");
                if (!ComUtil.Value(command, "inklikketilmeldte", true) && !Enrolled(filter["@Ydernr"].ToString(), known)) continue;
                if (!ComUtil.Value(command, "inkllukkede", true) && ComUtil.Value(known, "SentinelProject/ProjectDefinition/ProjectEnd", DateTime.MaxValue) < DateTime.Now) continue;
                foreach (XmlNode part in p.ChildNodes)
                    if (part.Name == "ProjectData" || list.SelectSingleNode("SentinelProject[ProjectDefinition/ProjectName='" + project.Replace("'", "") + "']") == null)
                        list.AppendChild(answer.ImportNode(part, true));
            }
            return answer.OuterXml;
        }

        /// <summary>A message with the fields in order.</summary>
        static string Notice(string name, string[] fields, params object[] values)
        {
            return ComUtil.makeSimpleCommand(name, fields, values).OuterXml;
        }

        /// <summary>Handles the administration window's commands.</summary>
        void Admin(AsyncReply sender, XmlElement command)
        {
            string ydernr = Text(command, "ydernr"), initialer = Text(command, "initialer");
            string[] fields = { "ydernr", "initialer", "sidstaendret" };
            switch (command.Name)
            {
                case "getwaitingprojects":
                    Push(sender, List("waitingprojects", command, "Besvaret = 0"));
                    break;
                case "GetProjectsForUpdate":
                    Push(sender, List("projectsforupdate", command, "Besvaret > 0"));
                    break;
                case "GetProjectsDisabled":
                    Push(sender, List("projectsdisabled", command, "Besvaret < 0"));
                    break;
                case "previewtriggedproject":
                    XmlDocument preview = Answer(command.Name, "", Registrations("S_Id = @id", new Dictionary<string, object> { { "@id", ComUtil.Value(command, "s_id", -1) } }));
                    ComUtil.addParameter(preview, "previewid", Text(command, "previewId"));
                    Push(sender, preview.OuterXml);
                    break;
                case "setProject":
                case "subProject":
                    XmlNode project = Data().SelectSingleNode("GetSentinelProjects/*/Project[SentinelProject/ProjectDefinition/ProjectName='" + Text(command, "projectname").Replace("'", "") + "']");
                    if (project != null) Enrol(ydernr, Rules(project), command.Name == "setProject");
                    Push(sender, "<projectschanged/>");
                    break;
                case "aendreregeltilmelding":
                    Enrol(ydernr, Text(command, "regel_ids").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse), ComUtil.Value(command, "tilmeld", false));
                    Push(sender, Notice("regeltilmeldingaendret", new[] { "ydernr" }, ydernr));
                    break;
                case "gempraksissamtykke":
                    SetOption(db, ydernr, "praksissamtykke", ComUtil.Value(command, "samtykke", false));
                    Push(sender, Notice("praksissamtykke", fields.Concat(new[] { "samtykke" }).ToArray(), ydernr, initialer, DateTime.Now, ComUtil.Value(command, "samtykke", false)));
                    break;
                case "aendreydernrbenyttersentinel":
                    SetOption(db, ydernr, "benyttersentinel", ComUtil.Value(command, "benytsentinel", true));
                    Push(sender, Notice("ydernrbenyttersentinel", new[] { "ydernr", "initialer", "benyttersentinel" }, ydernr, initialer, ComUtil.Value(command, "benytsentinel", true)));
                    break;
                case "aendreydernrbenytterreduceretdata":
                    SetOption(db, ydernr, "reduceretdata", ComUtil.Value(command, "benytreduceretdata", false));
                    SetOption(db, ydernr, "reduceretdatasidstaendret", DateTime.Now);
                    SetOption(db, ydernr, "reduceretdatasidstaendretaf", initialer);
                    Push(sender, Notice("ydernrbenytterreduceretdata", fields.Concat(new[] { "benytterreduceretdata" }).ToArray(), ydernr, initialer, DateTime.Now, ComUtil.Value(command, "benytreduceretdata", false)));
                    break;
                case "praksisopsaetningudfoert":
                    SetOption(db, ydernr, "praksisopsaetningudfoert", ComUtil.Value(command, "udfoert", false));
                    break;
                case "sletlokaldatabaseforydernummer":
                    // The practice's journal records go; the patients and registrations stay.
                    foreach (string table in new[] { "Diagnose", "Medicin", "Ydelse", "LaboratorieVaerdi", "Haendelse", "ElektroniskPost" })
                        lock (db) Execute(db, "DELETE FROM " + table + " WHERE Ydernr = @ydernr", new Dictionary<string, object> { { "@ydernr", ydernr } });
                    SetOption(db, ydernr, "lokaldatabasesidstslettet", DateTime.Now);
                    SetOption(db, ydernr, "lokaldatabasesidstslettetaf", initialer);
                    SetOption(db, ydernr, "lokaldatabasesidstslettetudfoert", true);
                    Push(sender, Notice("lokaldatabasesidstslettet", new[] { "ydernr", "initialer", "sidstslettet", "udfoert", "igang", "fejl", "progress" }, ydernr, initialer, DateTime.Now, true, false, false, 1.0));
                    break;
                case "SyncronizeWithCentralServer":
                    Props.Add(Sentinel.Constants.lastSuccessFullUpdatePropName, DateTime.Now.ToString("s"));
                    PushToAll("<lastsuccessfullupdatechanged/>");
                    break;
            }
        }
    }
}
