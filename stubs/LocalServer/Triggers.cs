// Part of the local server stand-in: projects triggered by the journal's records. A registered project
// in Projects.xml names its trigger beside its SentinelProject (<Trigger Table="Diagnose" Field="IcpcKode"
// Code="R95" Questions="FEV1,Rygestatus"/>); an inserted record that matches it makes a waiting
// registration (table Registrering) for the patient and pushes triggedproject to the client that sent
// the insert. The questionnaire's answer (Update) marks it answered and keeps the entered values (Svar);
// edittriggedproject sends one again (the lists are in Admin.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using dk.dalvilix.Util;
using dk.welvelio.Communication;

namespace LocalServer
{
    public partial class ServerInterface
    {
        /// <summary>The DB_Id of this stand-in's registrations.</summary>
        const string DbId = "LocalServer";

        static readonly string[] Keys = { "DB_Id", "S_Id", "Besvaret", "Opdateret", "Trigget", "Initialer" };

        static object Field(Dictionary<string, object> fields, string name)
        {
            return fields.FirstOrDefault(f => f.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        /// <summary>Registers and sends each registered project whose trigger the inserted record matches.</summary>
        void Trigger(AsyncReply sender, string table, Dictionary<string, object> fields)
        {
            foreach (XmlElement trigger in Data().SelectNodes("GetSentinelProjects/RegisteredProjects/Project/Trigger"))
                if (trigger.GetAttribute("Table").Equals(table, StringComparison.OrdinalIgnoreCase)
                    && trigger.GetAttribute("Code").Equals(Field(fields, trigger.GetAttribute("Field")) as string))
                {
                    long id;
                    lock (db)
                    {
                        Insert("Registrering", new Dictionary<string, object> { { "ProjektNavn", Text(trigger.ParentNode, "SentinelProject/ProjectDefinition/ProjectName") },
                            { "Ydernr", Field(fields, "Ydernr") }, { "Initialer", Field(fields, "Initialer") }, { "Cpr", Field(fields, "Cpr") },
                            { "Trigget", DateTime.Now.ToString("s") }, { "Besvaret", 0 } });
                        using (var cmd = Command(db, "SELECT last_insert_rowid()", new Dictionary<string, object>()))
                            id = (long)cmd.ExecuteScalar();
                    }
                    Push(sender, Answer("triggedproject", "", Registrations("S_Id = @id", new Dictionary<string, object> { { "@id", id } })).OuterXml);
                }
        }

        /// <summary>The registrations as Project elements (SentinelProject, then ProjectData with the answer record and the patient).</summary>
        XmlNodeList Registrations(string where, Dictionary<string, object> args)
        {
            XmlDocument rows = new XmlDocument();
            rows.LoadXml(Rows("Registrering", "SELECT * FROM Registrering WHERE " + where, args));
            XmlElement data = Data();
            XmlDocument doc = new XmlDocument();
            XmlElement all = (XmlElement)doc.AppendChild(doc.CreateElement("Projects"));
            foreach (XmlElement row in rows.DocumentElement.ChildNodes)
            {
                string name = ComUtil.FieldValue(row, "ProjektNavn", "");
                XmlNode project = data.SelectSingleNode("GetSentinelProjects/*/Project[SentinelProject/ProjectDefinition/ProjectName='" + name.Replace("'", "") + "']");
                XmlElement p = all.AddE("Project");
                p.AppendChild(doc.ImportNode(project["SentinelProject"], true));
                XmlElement projectData = p.AddE("ProjectData");
                var answers = ComUtil.FieldValue(row, "Svar", "").Split(new[] { "; " }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "");
                string[] questions = project["Trigger"].GetAttribute("Questions").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                ComUtil.addRecord(projectData.AddE("ProjectAnswer").AddE("DataRecords"), name,
                    new[] { "DB_Id", "S_Id", "Besvaret", "Trigget", "Initialer" }.Concat(questions).ToArray(),
                    new object[] { DbId, ComUtil.FieldValue(row, "S_Id", 0), ComUtil.FieldValue(row, "Besvaret", 0), ComUtil.FieldValue(row, "Trigget", DateTime.Now),
                        ComUtil.FieldValue(row, "Initialer", "") }.Concat(questions.Select(q => answers.ContainsKey(q) ? answers[q] : "")).ToArray());
                var patient = new Dictionary<string, object> { { "@Cpr", ComUtil.FieldValue(row, "Cpr", "") } };
                XmlDocument stamdata = new XmlDocument();
                stamdata.LoadXml(Rows("PatientPopulation", "SELECT Cpr, Fornavn, Efternavn FROM PatientPopulation WHERE Cpr = @Cpr", patient));
                if (stamdata.DocumentElement.ChildNodes.Count == 0)
                    ComUtil.addRecord(stamdata.DocumentElement, "PatientPopulation", new[] { "Cpr" }, new object[] { patient["@Cpr"] });
                projectData.AddE("Stamdata").AppendChild(doc.ImportNode(stamdata.DocumentElement, true));
            }
            return all.ChildNodes;
        }

        /// <summary>Handles the questionnaire's commands: the answer (Update) and a registration asked for again.</summary>
        void Registration(AsyncReply sender, XmlElement command)
        {
            switch (command.Name)
            {
                case "Update":
                    foreach (XmlElement record in command.SelectNodes("DataRecord[WhereElements/DataElement[FieldName='DB_Id']/StringValue='" + DbId + "']"))
                    {
                        var fields = record.SelectNodes("DataElements/DataElement").Cast<XmlElement>().ToDictionary(e => Text(e, "FieldName"), e => Value(e));
                        var args = new Dictionary<string, object> { { "@id", ComUtil.Value(record, "WhereElements/DataElement[FieldName='S_Id']/IntValue", -1) },
                            { "@Besvaret", Field(fields, "Besvaret") ?? 1L }, { "@Opdateret", Field(fields, "Opdateret") ?? DateTime.Now.ToString("s") },
                            { "@Svar", string.Join("; ", fields.Where(f => !Keys.Contains(f.Key)).Select(f => f.Key + "=" + f.Value)) } };
                        lock (db)
                            Execute(db, "UPDATE Registrering SET Besvaret = @Besvaret, Opdateret = @Opdateret, Svar = @Svar WHERE S_Id = @id", args);
                    }
                    Push(sender, "<finishprojectschanged/>");
                    break;
                case "edittriggedproject":
                    Push(sender, Answer(command.Name, "", Registrations("S_Id = @id", new Dictionary<string, object> { { "@id", ComUtil.Value(command, "s_id", -1) } })).OuterXml);
                    break;
            }
        }
    }
}
