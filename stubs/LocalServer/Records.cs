// Part of the local server stand-in: what the journal calls bring. The records are kept in an
// in-memory SQLite database, one table per record table (a delete marks the row Slettet); getrecords
// and query answer from it. LogInd/LogUd answer loggedinchanged; getprojects and hentydernroptioner
// answer from what Admin.cs keeps of Projects.xml beside the stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using dk.dalvilix.Job;
using dk.dalvilix.Util;
using dk.welvelio.Communication;
using Mono.Data.Sqlite;

namespace LocalServer
{
    public partial class ServerInterface
    {
        const string Common = "Opdateret,LokalId,HaendelsesTidspunkt,Ydernr,Initialer,EgenlaegeYdernr,EgenlaegeInitialer,Cpr,";

        // The columns in the server's spelling (getrecords answers with these names).
        static readonly Dictionary<string, string[]> Tables = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "PatientPopulation", "Opdateret,Check,StartDato,SlutDato,Version,Cpr,Koen,Foedselsdag,Fornavn,Efternavn,EgenlaegeYdernr,AmtsKode,EmailAdresse".Split(',') },
            { "Diagnose", (Common + "IcpcKode,KodeBetydning,IcpcKilde,Icd10Kode,Icd10KodeBetydning,Icd10Kilde").Split(',') },
            { "Medicin", (Common + "Varenummer,AtcKode,Form,Navn,Styrke,StyrkeEnhed,StyrkeTekst,Pakning,DosKode,DosKort,DosLang,DosPeriodeIDage,IndKode,Indikation,AntalPakn,AntalIte,IteIntervalIDage").Split(',') },
            { "Ydelse", (Common + "YdelsesKode,YdelsesTekst").Split(',') },
            { "LaboratorieVaerdi", (Common + "Kode,KodeAnsvarlig,KodeBetydning,ProducentKode,Producent,_Operator,Vaerdi,Enhed,RefFra,RefTil,RefTekst,Abnorm,ProevetagningsTidspunkt,Kommentarer").Split(',') },
            { "Haendelse", (Common + "HaendelsesKode,HaendelsesData").Split(',') },
            { "ElektroniskPost", (Common + "Udgaaende,FraFil,PaaServer,SletEfterImport,PostEllerFilNavn").Split(',') },
            { "Registrering", "ProjektNavn,Ydernr,Initialer,Cpr,Trigget,Besvaret,Opdateret,Svar".Split(',') },
            { "SynkRegel", "Navn,Beskrivelse".Split(',') },
            { "SynkYdernr", "Regel_Id,Ydernr,Tilmeldt".Split(',') },
            { "PraksisOption", "Ydernr,Navn,Vaerdi".Split(',') },
        };

        readonly SqliteConnection db = OpenDatabase();

        static SqliteConnection OpenDatabase()
        {
            SqliteConnection db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            foreach (var t in Tables)
                Execute(db, "CREATE TABLE " + t.Key + " (S_Id INTEGER PRIMARY KEY, Slettet INTEGER NOT NULL DEFAULT 0, "
                    + string.Join(", ", t.Value.Select(c => "\"" + c + "\"")) + ")", new Dictionary<string, object>());
            Seed(db);
            return db;
        }

        static XmlElement Data()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Projects.xml"));
            return doc.DocumentElement;
        }

        /// <summary>A reply (with the request's id) or message holding copies of the nodes.</summary>
        static XmlDocument Answer(string name, string id, XmlNodeList content)
        {
            XmlDocument doc = ComUtil.makeSimpleCommand(name);
            if (id.Length > 0) doc.DocumentElement.SetAttribute(XmlRequestResponse.RequestIdAttribute, id);
            foreach (XmlNode n in content) doc.DocumentElement.AppendChild(doc.ImportNode(n, true));
            return doc;
        }

        /// <summary>Handles a posted command of the journal calls and the requests answered from the data.</summary>
        void Journal(AsyncReply sender, XmlElement command)
        {
            string id = command.GetAttribute(XmlRequestResponse.RequestIdAttribute);
            var max = new Dictionary<string, object> { { "@max", ComUtil.Value(command, "maxcount", -1) } };
            switch (command.Name)
            {
                case "Insert":
                case "IndsaetStamdata":
                    foreach (XmlElement record in command.SelectNodes("DataRecord"))
                    {
                        var fields = record.SelectNodes("DataElements/DataElement").Cast<XmlElement>().ToDictionary(e => Text(e, "FieldName"), e => Value(e));
                        Insert(Text(record, "TableName"), fields);
                        Trigger(sender, Text(record, "TableName"), fields);
                    }
                    break;
                case "indsaetPost":
                    Insert("ElektroniskPost", command.ChildNodes.Cast<XmlElement>().ToDictionary(e => e.Name, e => (object)e.InnerText));
                    break;
                case "Delete":
                case "UnDelete":
                    foreach (XmlElement record in command.SelectNodes("DataRecord"))
                        MarkDeleted(record, command.Name == "Delete");
                    break;
                case "LogInd":
                case "LogUd":
                    Push(sender, ComUtil.makeSimpleCommand("loggedinchanged", new[] { "ydernr", "initialer", "loggedin" },
                        new object[] { Text(command, "ydernr"), Text(command, "initialer"), command.Name == "LogInd" }).OuterXml);
                    break;
                case "getprojects":
                    XmlDocument answer = Answer(id.Length > 0 ? command.Name : "projects", id, Projects(Text(command, "ydernr")));
                    if (id.Length == 0)
                        foreach (string field in new[] { "ydernr", "initialer" }) ComUtil.addParameter(answer, field, Text(command, field));
                    Push(sender, answer.OuterXml);
                    break;
                case "hentydernroptioner":
                    Push(sender, Answer(command.Name, id, Options(Text(command, "ydernr"))).OuterXml);
                    break;
                case "getrecords":
                    string table = Table(Text(command, "tablename"));
                    string where = ComUtil.Value(command, "slettet", false) ? "1 = 1" : "Slettet = 0";
                    foreach (string field in new[] { "Ydernr", "Initialer", "Cpr" })
                        if (Text(command, field.ToLower()).Length > 0)
                        {
                            where += " AND " + field + " = @" + field;
                            max["@" + field] = Text(command, field.ToLower());
                        }
                    string column = Column(table, Text(command, "orderby"));
                    Reply(sender, id, command.Name, table, "SELECT * FROM " + table + " WHERE " + where
                        + (column == null ? "" : " ORDER BY \"" + column + "\"") + " LIMIT @max", max);
                    break;
                case "query":
                    table = Text(command, "tablename");
                    Reply(sender, id, command.Name, table, "SELECT * FROM " + table + " " + Text(command, "tablealias") + " WHERE " + Text(command, "where")
                        + (Text(command, "orderby").Length > 0 ? " ORDER BY " + Text(command, "orderby") : "") + " LIMIT @max", max);
                    break;
            }
        }

        static string Text(XmlNode n, string name) { return ComUtil.Value(n, name, ""); }

        /// <summary>A DataElement's value: a number for IntValue, DoubleValue and BoolValue, else its text; null without value.</summary>
        static object Value(XmlElement dataElement)
        {
            XmlNode v = dataElement.SelectSingleNode("*[local-name()!='FieldName']");
            if (v == null) return null;
            switch (v.Name)
            {
                case "IntValue": return ComUtil.Value<long>(dataElement, v.Name, 0);
                case "BoolValue": return ComUtil.Value(dataElement, v.Name, false) ? 1 : 0;
                case "DoubleValue": return ComUtil.Value<double>(dataElement, v.Name, 0);
                default: return v.InnerText;
            }
        }

        static string Table(string name)
        {
            return Tables.Keys.First(t => t.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        static string Column(string table, string name)
        {
            return Tables[table].Concat(new[] { "S_Id", "Slettet" }).FirstOrDefault(c => c.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Inserts the known fields; a patient (PatientPopulation) already there by Cpr gets the given fields updated instead.</summary>
        void Insert(string table, Dictionary<string, object> fields)
        {
            table = Table(table);
            var values = fields.Where(f => Column(table, f.Key) != null && (table != "PatientPopulation" || f.Value != null))
                .ToDictionary(f => Column(table, f.Key), f => f.Value);
            var args = values.ToDictionary(v => "@" + v.Key, v => v.Value);
            lock (db)
                if (table != "PatientPopulation" || !values.ContainsKey("Cpr") || Execute(db, "UPDATE PatientPopulation SET "
                    + string.Join(", ", values.Keys.Select(c => "\"" + c + "\" = @" + c)) + " WHERE Cpr = @Cpr", args) == 0)
                    Execute(db, "INSERT INTO " + table + " (" + string.Join(", ", values.Keys.Select(c => "\"" + c + "\""))
                        + ") VALUES (" + string.Join(", ", args.Keys) + ")", args);
        }

        /// <summary>Marks the rows of the record's WhereElements (a delete by key), else the row of its S_Id.</summary>
        void MarkDeleted(XmlElement record, bool deleted)
        {
            string table = Table(Text(record, "TableName"));
            var where = record.SelectNodes(record["WhereElements"] != null ? "WhereElements/DataElement" : "DataElements/DataElement[FieldName='S_Id']")
                .Cast<XmlElement>().ToDictionary(e => Column(table, Text(e, "FieldName")), e => Value(e));
            var args = where.ToDictionary(w => "@" + w.Key, w => w.Value);
            args["@slettet"] = deleted ? 1 : 0;
            lock (db)
                Execute(db, "UPDATE " + table + " SET Slettet = @slettet WHERE " + string.Join(" AND ", where.Keys.Select(c => "\"" + c + "\" = @" + c)), args);
        }

        static int Execute(SqliteConnection db, string sql, Dictionary<string, object> args)
        {
            using (SqliteCommand cmd = Command(db, sql, args))
                return cmd.ExecuteNonQuery();
        }

        static SqliteCommand Command(SqliteConnection db, string sql, Dictionary<string, object> args)
        {
            SqliteCommand cmd = new SqliteCommand(sql, db);
            foreach (var a in args) cmd.Parameters.AddWithValue(a.Key, a.Value);
            return cmd;
        }

        /// <summary>The rows as a DataRecords element.</summary>
        string Rows(string table, string sql, Dictionary<string, object> args)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement records = (XmlElement)doc.AppendChild(doc.CreateElement("DataRecords"));
            lock (db)
                using (SqliteCommand cmd = Command(db, sql, args))
                using (SqliteDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        XmlElement record = ComUtil.addRecord(records, table, null, null);
                        for (int i = 0; i < r.FieldCount; i++)
                        {
                            XmlElement de = (XmlElement)record["DataElements"].AppendChild(doc.CreateElement("DataElement"));
                            de.AppendChild(doc.CreateElement("FieldName")).InnerText = r.GetName(i);
                            if (!r.IsDBNull(i))
                                de.AppendChild(doc.CreateElement(r.GetValue(i) is long ? "IntValue" : r.GetValue(i) is double ? "DoubleValue" : "StringValue")).InnerText = Convert.ToString(r.GetValue(i), CultureInfo.InvariantCulture);
                        }
                    }
            return records.OuterXml;
        }

        void Reply(AsyncReply sender, string id, string name, string table, string sql, Dictionary<string, object> args)
        {
            XmlDocument records = new XmlDocument();
            records.LoadXml(Rows(table, sql, args));
            Push(sender, Answer(name, id, records.SelectNodes("*")).OuterXml);
        }

        /// <summary>Prints each row of the table (typed "rows &lt;table&gt;" on the input).</summary>
        public void PrintRows(string table)
        {
            if (!Tables.ContainsKey(table)) { Console.WriteLine("tables: " + string.Join(", ", Tables.Keys)); return; }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Rows(Table(table), "SELECT * FROM " + Table(table), new Dictionary<string, object>()));
            foreach (XmlElement record in doc.DocumentElement.ChildNodes)
                Console.WriteLine("row " + table + ": " + string.Join(" ", record.SelectNodes("DataElements/DataElement").Cast<XmlElement>()
                    .Where(e => e.ChildNodes.Count > 1).Select(e => Text(e, "FieldName") + "=" + e.ChildNodes[1].InnerText)));
        }
    }
}
