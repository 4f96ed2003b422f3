using System.Collections.Generic;
using System.Linq;

namespace Matrix.Common.Db
{
    /// <summary>
    /// Builds the text of an UPDATE of the rows that the condition selects (every row without
    /// one), its values written as SQL literals.
    /// </summary>
    public sealed class SqlUpdateCommand
    {
        private readonly List<KeyValuePair<string, object>> fields = new List<KeyValuePair<string, object>>();

        /// <param name="condition">The SQL of the WHERE clause, e.g. "[MonitoringProfile]=1".</param>
        public SqlUpdateCommand(string table, string condition = null)
        {
            Table = table;
            Condition = condition;
        }

        private string Table { get; }

        private string Condition { get; }

        public SqlUpdateCommand Add(string field, object value)
        {
            fields.Add(new KeyValuePair<string, object>(field, value));
            return this;
        }

        public override string ToString() =>
            $"UPDATE {SqliteDatabase.Quote(Table)} SET {string.Join(", ", fields.Select(f => SqliteDatabase.Quote(f.Key) + " = " + SqlInsertCommand.ToLiteral(f.Value)))}"
            + (string.IsNullOrEmpty(Condition) ? string.Empty : " WHERE " + Condition);
    }
}
