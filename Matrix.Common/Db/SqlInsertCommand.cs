/*
 * Gathers field and value pairs in the order Add is called and writes them as one INSERT with
 * every value inlined as a literal; ToLiteral also serves SqlUpdateCommand.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Matrix.Common.Db
{
    /// <summary>
    /// Builds the text of an INSERT of one row, its values written as SQL literals.
    /// </summary>
    public sealed class SqlInsertCommand
    {
        private readonly List<KeyValuePair<string, object>> fields = new List<KeyValuePair<string, object>>();

        public SqlInsertCommand(string table)
        {
            Table = table;
        }

        private string Table { get; }

        public SqlInsertCommand Add(string field, object value)
        {
            // A field added twice is listed twice; column and value lists stay aligned by order.
            fields.Add(new KeyValuePair<string, object>(field, value));
            return this;
        }

        public override string ToString() =>
            $"INSERT INTO {SqliteDatabase.Quote(Table)} ({string.Join(", ", fields.Select(f => SqliteDatabase.Quote(f.Key)))}) VALUES ({string.Join(", ", fields.Select(f => ToLiteral(f.Value)))})";

        /// <summary>The value as the database stores it (FieldValue.ToDb), written as a literal.</summary>
        internal static string ToLiteral(object value)
        {
            // ToDb first turns null into DBNull, bool into 1 or 0 and DateTime into text, which is
            // then quoted.
            switch (FieldValue.ToDb(value))
            {
                case string text:
                    // Doubling quotes keeps the literal closed: O'Hara becomes 'O''Hara'.
                    return "'" + text.Replace("'", "''") + "'";
                case System.DBNull _:
                    return "NULL";
                case byte[] bytes:
                    // Bytes 0x0A, 0xFF become X'0AFF'.
                    return "X'" + string.Concat(bytes.Select(b => b.ToString("X2"))) + "'";
                case var other:
                    // Invariant culture writes 1.5 as 1.5, never 1,5.
                    return System.Convert.ToString(other, CultureInfo.InvariantCulture);
            }
        }
    }
}
