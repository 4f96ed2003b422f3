/*
 * Wraps one history database file. It creates the template schema, counts and reads history rows,
 * and keeps the saved queries, column settings and named parameters. Reads go through Read, which
 * runs the query inside Use and copies the rows into a list before the recordset is disposed. Use
 * serialises callers with a lock on the shared database object and closes the file after every
 * call. Records load in two steps: GetSortedSequenceNumbers returns the ordered keys for a filter,
 * then GetHistoryRecords fetches the rows for a slice of those keys in chunks and restores the
 * requested order. Where clauses and field names are put into the SQL text as given, while values
 * go in as @p parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Matrix.Common.Db.DbSchema;

namespace Matrix.Common.Db
{
    /// <summary>
    /// The workstation's history database (History.mdb): one row of the table History for each
    /// event, command and message that the workstation logged, the grid's column settings
    /// (HistoryConfigTable), the saved queries and the last filter. Each call closes the file
    /// again, so it can be copied.
    /// </summary>
    public sealed class HistoryDB : IDisposable
    {
        /// <summary>
        /// The column settings table is made by Create. The query and parameter tables are made
        /// only by ApplyVersion3.
        /// </summary>
        private const string ConfigTable = "HistoryConfigTable";
        private const string QueryTable = "HistoryQuery";
        private const string ParameterTable = "HistoryParameter";

        // The most values one IN (...) takes as parameters.
        private const int ChunkSize = 500;

        /// <summary>
        /// Every call shares this one DaoDatabase, opened with the history password from
        /// WorkstationDB, and Use also locks on it.
        /// </summary>
        public HistoryDB(string filePath)
        {
            Database = new DaoDatabase(filePath, WorkstationDB.HistoryPwd);
        }

        private DaoDatabase Database { get; }

        /// <summary>The names of the table History and its fields.</summary>
        public static class HistoryTable
        {
            public const string TableName = "History";
            public const string SeqNum = "SeqNum";
            public const string TimeLocal = "TimeLocal";
            public const string ReceiveTime = "ReceiveTime";
            public const string TimeUtc = "TimeUtc";
            public const string EventInfo = "EventInfo";
            public const string StatusClass = "StatusClass";
            public const string CardInfo = "CardInfo";
            public const string EventDesc = "EventDesc";
            public const string Ack = "Ack";
            public const string ActionDesc = "ActionDesc";
            public const string AnalogInfo = "AnalogInfo";
            public const string NetNum = "NetNum";
            public const string NetAlias = "NetAlias";
            public const string NodeAddr = "NodeAddr";
            public const string NodeAlias = "NodeAlias";
            public const string NodeType = "NodeType";
            public const string PointAddr = "PointAddr";
            public const string PointAlias = "PointAlias";
            public const string PointDesc = "PointDesc";
            public const string PointType = "PointType";
            public const string Screen = "Screen";
        }

        /// <summary>
        /// Makes the template History.mdb that a new history starts from: version 2, the table
        /// History and a column setting for each of its fields, all shown at their automatic width.
        /// HistoryDbUpgrader.UpgradeVersion3 adds the saved queries and parameters.
        /// </summary>
        public static void Create(string filePath)
        {
            // Unlike the constructor, the template is opened without a password.
            using (var database = new DaoDatabase(filePath, null, false, true))
            {
                // Apply adds only the tables and fields that are missing from the file.
                Apply(database, new[]
                {
                    Table(HistoryTable.TableName, Key(HistoryTable.SeqNum), Date(HistoryTable.TimeLocal), Date(HistoryTable.ReceiveTime), Date(HistoryTable.TimeUtc),
                        Text(HistoryTable.EventInfo), Text(HistoryTable.StatusClass), Text(HistoryTable.CardInfo), Memo(HistoryTable.EventDesc), YesNo(HistoryTable.Ack),
                        Memo(HistoryTable.ActionDesc), Text(HistoryTable.AnalogInfo), Long(HistoryTable.NetNum), Text(HistoryTable.NetAlias), Text(HistoryTable.NodeAddr),
                        Text(HistoryTable.NodeAlias), Text(HistoryTable.NodeType), Text(HistoryTable.PointAddr), Text(HistoryTable.PointAlias), Text(HistoryTable.PointDesc),
                        Text(HistoryTable.PointType), Memo(HistoryTable.Screen)),
                    Table("HistoryVersion", Long("Version")),
                    Table(ConfigTable, Text("ColumnID"), Text("ColumnName"), Long("ResNum"), Long("Width"), YesNo("Visible"), Long("ColumnOrder"))
                });
                // The version row is inserted directly here. HistoryDbUpgrader.SetDatabaseVersion
                // later updates it in place.
                database.ExecuteNonQuery("INSERT INTO [HistoryVersion] ([Version]) VALUES (2)");

                // A flattened list of pairs in display order: each even index holds a field id and
                // the odd index after it holds that field's caption.
                var columns = new[]
                {
                    HistoryTable.SeqNum, "Sequence", HistoryTable.TimeLocal, "Time", HistoryTable.ReceiveTime, "Receive Time", HistoryTable.TimeUtc, "UTC Time",
                    HistoryTable.EventInfo, "Event", HistoryTable.StatusClass, "Status Class", HistoryTable.CardInfo, "Card Info", HistoryTable.EventDesc, "Event Description",
                    HistoryTable.Ack, "Ack", HistoryTable.ActionDesc, "Action Description", HistoryTable.AnalogInfo, "Analog Info", HistoryTable.NetNum, "Network",
                    HistoryTable.NetAlias, "Network Alias", HistoryTable.NodeAddr, "Node", HistoryTable.NodeAlias, "Node Alias", HistoryTable.NodeType, "Node Type",
                    HistoryTable.PointAddr, "Device", HistoryTable.PointAlias, "Device Alias", HistoryTable.PointDesc, "Device Description", HistoryTable.PointType, "Device Type",
                    HistoryTable.Screen, "Screen"
                };
                // Each pair becomes one HistoryConfigTable row with the pair index as ColumnOrder.
                // For example, i = 1 writes TimeLocal with "Time" and order 1. Every row gets
                // ResNum 0, Width -2 and Visible true, giving 21 rows for the 42 entries.
                for (int i = 0; i < columns.Length / 2; i++)
                {
                    database.ExecuteNonQuery($"INSERT INTO [{ConfigTable}] ([ColumnID], [ColumnName], [ResNum], [Width], [Visible], [ColumnOrder]) VALUES (@p0, @p1, 0, -2, TRUE, @p2)",
                        columns[2 * i], columns[2 * i + 1], i);
                }
            }
        }

        /// <summary>
        /// Open and Close act on the shared database outside Use's lock, and the next Use-based
        /// call closes the file again.
        /// </summary>
        public void Open() => Database.Open();

        public void Close() => Database.Close();

        /// <summary>
        /// The recordset returned here is neither locked nor closed by this class, so the caller
        /// must dispose it.
        /// </summary>
        public IRecordset GetRecordset(string sql) => Database.GetRecordset(sql);

        /// <summary>The number of records that the where clause (Access SQL, none for all) selects.</summary>
        public int GetRecordCount(string whereClause = null)
        {
            // Convert.ToInt32 turns the provider's COUNT(*) value into an int. Only the filtered
            // History queries (this one, the sorted keys and the record chunks) pass through
            // AccessSql.Translate.
            return Use(() => Convert.ToInt32(Database.ExecuteScalar(AccessSql.Translate($"SELECT COUNT(*) FROM [{HistoryTable.TableName}]{Where(whereClause)}"))));
        }

        /// <summary>
        /// Empties only the History table, leaving the saved queries, column settings and
        /// parameters in place.
        /// </summary>
        public void DeleteAllRecords() => Use(() => Database.ExecuteNonQuery($"DELETE FROM [{HistoryTable.TableName}]"));

        /// <summary>
        /// Use needs a result, so the compaction returns a dummy 0. It runs under the lock and
        /// keeps the history password.
        /// </summary>
        public void CompactAndRepair() => Use(() =>
        {
            Database.Compact(true, WorkstationDB.HistoryPwd);
            return 0;
        });

        /// <summary>The sequence numbers of the records that the where clause selects, in the field's order.</summary>
        public IReadOnlyCollection<int> GetSortedSequenceNumbers(string whereClause, string sortField, bool ascending)
        {
            // Only the keys are read here; GetHistoryRecords then loads just the rows whose keys a
            // page needs. For example, sortField TimeLocal with ascending false gives ORDER BY
            // [TimeLocal] DESC.
            return Read(rs => (int)rs[0], AccessSql.Translate($"SELECT [{HistoryTable.SeqNum}] FROM [{HistoryTable.TableName}]{Where(whereClause)} ORDER BY [{sortField}] {(ascending ? "ASC" : "DESC")}"));
        }

        /// <summary>
        /// The records of the sequence numbers that the where clause also selects, in the order of
        /// the numbers; null once the token is cancelled.
        /// </summary>
        public IReadOnlyCollection<HistoryRecord> GetHistoryRecords(string whereClause, IEnumerable<int> sequenceNumbers, ICancelled token)
        {
            // Materialised once, so the chunks and the final ordering walk the same list.
            var numbers = sequenceNumbers.ToList();
            var records = new Dictionary<int, HistoryRecord>();
            // Cancellation is checked before each chunk. For example, 1,200 numbers give three
            // queries of 500, 500 and 200 keys, each using parameters @p0 upwards.
            for (int start = 0; start < numbers.Count; start += ChunkSize)
            {
                if (token.IsCancelled)
                    return null;
                // Boxed to object so the chunk can be passed as the params array of parameter
                // values.
                var chunk = numbers.Skip(start).Take(ChunkSize).Cast<object>().ToArray();
                // The caller's clause is wrapped in parentheses and ANDed in, so an OR inside it
                // cannot widen the key filter.
                var filter = string.IsNullOrWhiteSpace(whereClause) ? string.Empty : $" AND ({whereClause})";
                var sql = AccessSql.Translate($"SELECT * FROM [{HistoryTable.TableName}] WHERE [{HistoryTable.SeqNum}] IN ({string.Join(", ", chunk.Select((n, i) => "@p" + i))}){filter}");
                // Keyed by sequence number, so a row that appears again simply overwrites its
                // earlier entry.
                foreach (var record in Read(ReadRecord, sql, chunk))
                    records[record.SequenceNumber] = record;
            }
            // Numbers whose row the where clause excluded, or that have no row, are dropped, and
            // the rest keep the caller's order. A number given twice yields the same record twice.
            // A cancellation during the last chunk still returns null.
            return token.IsCancelled ? null : numbers.Where(records.ContainsKey).Select(n => records[n]).ToList();
        }

        /// <summary>The number of records of the device and the latest value of the time field among them.</summary>
        public (int Count, DateTime? MostRecent) GetDeviceRecordStatistics(int networkNumber, string nodeAddress, string deviceAddress, string timeField)
        {
            return Use(() =>
            {
                // Sorted newest first so the first row holds the latest time. The time field's
                // name goes into the text, and the three addresses go in as parameters.
                using (var rs = Database.Query($"SELECT [{timeField}] FROM [{HistoryTable.TableName}] WHERE [{HistoryTable.NetNum}] = @p0 AND [{HistoryTable.NodeAddr}] = @p1 AND [{HistoryTable.PointAddr}] = @p2 ORDER BY [{timeField}] DESC",
                    networkNumber, nodeAddress, deviceAddress))
                {
                    // An empty result gives null; otherwise the first row's value is cast
                    // directly.
                    var mostRecent = rs.IsEof ? null : (DateTime?)rs[0];
                    // The count is taken by enumerating the recordset after the latest value has
                    // been read from it.
                    return (rs.Count(), mostRecent);
                }
            });
        }

        public IEnumerable<HistoryQuery> GetHistoryQueries()
        {
            // Ordered by name for display.
            return Read(ReadQuery, $"SELECT * FROM [{QueryTable}] ORDER BY [QueryName]");
        }

        /// <summary>The saved query of the id, or null.</summary>
        public HistoryQuery GetHistoryQuery(int id)
        {
            return Read(ReadQuery, $"SELECT * FROM [{QueryTable}] WHERE [QueryID] = @p0", id).FirstOrDefault();
        }

        /// <summary>Replaces the query of its id, or adds a query without one (Id 0) and gives it its new id.</summary>
        public HistoryQuery WriteHistoryQuery(HistoryQuery query)
        {
            return Use(() =>
            {
                // An update that changes no row, such as for an id that has since been deleted,
                // falls through to an insert, so the query is saved under a new id.
                if (query.Id != 0 && Database.ExecuteNonQuery($"UPDATE [{QueryTable}] SET [QueryName] = @p1, [QueryText] = @p2 WHERE [QueryID] = @p0", query.Id, query.Name, query.Query) > 0)
                    return query;
                // Database.Insert's result becomes the id of a new HistoryQuery; the object that
                // was passed in keeps its old id.
                return new HistoryQuery(Database.Insert($"INSERT INTO [{QueryTable}] ([QueryName], [QueryText]) VALUES (@p0, @p1)", query.Name, query.Query), query.Name, query.Query);
            });
        }

        public void DeleteHistoryQuery(HistoryQuery query)
        {
            // A null query is ignored, and an id with no row deletes nothing.
            if (query != null)
                Use(() => Database.ExecuteNonQuery($"DELETE FROM [{QueryTable}] WHERE [QueryID] = @p0", query.Id));
        }

        public IEnumerable<HistoryColumn> GetHistoryColumns()
        {
            // Ordered by ColumnOrder, which Create numbers from 0.
            return Read(ReadColumn, $"SELECT * FROM [{ConfigTable}] ORDER BY [ColumnOrder]");
        }

        /// <summary>The column setting of the field, or null.</summary>
        public HistoryColumn GetHistoryColumn(string id)
        {
            return Read(ReadColumn, $"SELECT * FROM [{ConfigTable}] WHERE [ColumnID] = @p0", id).FirstOrDefault();
        }

        /// <summary>Writes the width, visibility and order of each column to the setting of its field.</summary>
        public void WriteHistoryColumns(IEnumerable<HistoryColumn> columns)
        {
            // Sum runs the update for every column and gives Use a result, which is discarded. A
            // column whose id has no row is skipped silently, and Name and NameResourceId are
            // never written.
            Use(() => columns.Sum(column => Database.ExecuteNonQuery($"UPDATE [{ConfigTable}] SET [Width] = @p1, [Visible] = @p2, [ColumnOrder] = @p3 WHERE [ColumnID] = @p0",
                column.Id, column.Width, column.IsVisible, column.Order)));
        }

        /// <summary>The parameter of the key, or null.</summary>
        public HistoryParameter GetHistoryParameter(string key)
        {
            // Only ParamValue is selected, so the returned parameter takes its key from the
            // argument.
            return Read(rs => new HistoryParameter(key, (string)rs["ParamValue"]), $"SELECT [ParamValue] FROM [{ParameterTable}] WHERE [ParamKey] = @p0", key).FirstOrDefault();
        }

        public void WriteHistoryParameter(HistoryParameter parameter)
        {
            Use(() =>
            {
                // Deleting first means any earlier rows of the key are replaced by the single
                // inserted row, with both statements under the same lock.
                Database.ExecuteNonQuery($"DELETE FROM [{ParameterTable}] WHERE [ParamKey] = @p0", parameter.Key);
                return Database.ExecuteNonQuery($"INSERT INTO [{ParameterTable}] ([ParamKey], [ParamValue]) VALUES (@p0, @p1)", parameter.Key, parameter.Value);
            });
        }

        public void Dispose() => Database.Dispose();

        /// <summary>The tables that version 3 added.</summary>
        internal static void ApplyVersion3(DaoDatabase database)
        {
            // Apply leaves tables that are already there untouched, so this can run on every
            // upgrade.
            Apply(database, new[]
            {
                Table(QueryTable, Key("QueryID"), Text("QueryName"), Memo("QueryText")),
                Table(ParameterTable, Text("ParamKey"), Memo("ParamValue"))
            });
        }

        /// <summary>
        /// Dates get no default value, unlike the DbSchema helpers for numbers and yes/no.
        /// </summary>
        private static FieldDefinition Date(string name) => new FieldDefinition(name, FieldTypeDefinition.DATETIME, false);

        /// <summary>
        /// A null, empty or blank clause means no filter; otherwise the clause is appended after
        /// WHERE.
        /// </summary>
        private static string Where(string whereClause) => string.IsNullOrWhiteSpace(whereClause) ? string.Empty : " WHERE " + whereClause;

        private static HistoryRecord ReadRecord(IRecordset rs)
        {
            // A null time becomes default(DateTime), a null Ack becomes false and a null network
            // number becomes 0. Text fields are passed through as they are, null included.
            return new HistoryRecord((DateTime?)rs[HistoryTable.ReceiveTime] ?? default, (DateTime?)rs[HistoryTable.TimeLocal] ?? default, (DateTime?)rs[HistoryTable.TimeUtc] ?? default,
                (string)rs[HistoryTable.EventInfo], (string)rs[HistoryTable.StatusClass], (string)rs[HistoryTable.EventDesc], (string)rs[HistoryTable.ActionDesc],
                (bool?)rs[HistoryTable.Ack] ?? false, (string)rs[HistoryTable.CardInfo], (string)rs[HistoryTable.AnalogInfo], (int?)rs[HistoryTable.NetNum] ?? 0,
                (string)rs[HistoryTable.NetAlias], (string)rs[HistoryTable.NodeAddr], (string)rs[HistoryTable.NodeAlias], (string)rs[HistoryTable.NodeType],
                (string)rs[HistoryTable.PointAddr], (string)rs[HistoryTable.PointAlias], (string)rs[HistoryTable.PointDesc], (string)rs[HistoryTable.PointType],
                (string)rs[HistoryTable.Screen])
            {
                SequenceNumber = (int)rs[HistoryTable.SeqNum]
            };
        }

        private static HistoryQuery ReadQuery(IRecordset rs) => new HistoryQuery((int)rs["QueryID"], (string)rs["QueryName"], (string)rs["QueryText"]);

        private static HistoryColumn ReadColumn(IRecordset rs)
        {
            // A missing number reads as 0, and a missing visibility reads as visible.
            return new HistoryColumn((string)rs["ColumnID"], (string)rs["ColumnName"], (int?)rs["ResNum"] ?? 0, (int?)rs["Width"] ?? 0, (bool?)rs["Visible"] ?? true, (int?)rs["ColumnOrder"] ?? 0);
        }

        /// <summary>
        /// The rows are copied into a list inside Use, so nothing reads the recordset after it is
        /// disposed and the file is closed.
        /// </summary>
        private List<T> Read<T>(Func<IRecordset, T> read, string sql, params object[] parameters)
        {
            return Use(() =>
            {
                using (var rs = Database.Query(sql, parameters))
                {
                    return rs.Select(read).ToList();
                }
            });
        }

        /// <summary>One call at a time: the pages of the history grid load on pool threads.</summary>
        private T Use<T>(Func<T> action)
        {
            // The lock keeps two threads from using or closing the shared database at once. Every
            // instance method except Open, Close, GetRecordset and Dispose passes through here.
            lock (Database)
            {
                try
                {
                    return action();
                }
                finally
                {
                    // Runs after every call, also when the action throws, so the file is not left
                    // open between calls.
                    Database.Close();
                }
            }
        }
    }
}
