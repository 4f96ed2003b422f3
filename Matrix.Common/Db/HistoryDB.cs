using System;

namespace Matrix.Common.Db
{
    /// <summary>
    /// The workstation's history database (History.mdb): one row of the table History for each
    /// event, command and message that the workstation logged.
    /// </summary>
    public sealed class HistoryDB : IDisposable
    {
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

        public void Open() => Database.Open();

        public void Close() => Database.Close();

        public IRecordset GetRecordset(string sql) => Database.GetRecordset(sql);

        public void Dispose() => Database.Dispose();
    }
}
