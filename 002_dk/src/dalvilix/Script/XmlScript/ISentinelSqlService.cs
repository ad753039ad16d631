using System;
using dk.dalvilix.Popup;

namespace dk.dalvilix.Script.XmlScript
{
	/// <summary>
	/// SQL contract that mixes raw statements with record-level operations on the DataRecord and
	/// DataRecords types. Queries name their table apart from the query text.
	/// </summary>
	public interface ISentinelSqlService
	{
		int SqlExecuteNonQuery(String statement);
		DataRecords SqlQuery(String tablename, String query);
		DataRecord SqlQuerySingle(String tablename, String query);
		DataRecord SqlCreate(String tablename);
		Boolean SqlInsert(DataRecord dataRecord);
		Boolean SqlUpdate(DataRecord dataRecord);
		DataRecord SqlGetOrCreate(String tablename, String query);
		Boolean SqlInsertOrUpdate(DataRecord dataRecord);
	}
}
