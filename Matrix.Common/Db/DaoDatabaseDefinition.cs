using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Matrix.Common.Db
{
    /// <summary>The field types of a table definition.</summary>
    public enum FieldTypeDefinition
    {
        AUTOINCREMENT,
        YESNO,
        BYTE,
        INT,
        LONGINTEGER,
        SINGLE,
        DOUBLE,
        DATETIME,
        TEXT,
        MEMO,
        VARBINARY
    }

    public sealed class FieldDefinition
    {
        public FieldDefinition(string name, FieldTypeDefinition type, bool isPrimaryKey)
        {
            Name = name;
            Type = type;
            IsPrimaryKey = isPrimaryKey;
        }

        public string Name { get; }

        public FieldTypeDefinition Type { get; }

        public bool IsPrimaryKey { get; }

        /// <summary>The length of a TEXT field (Jet's default 255).</summary>
        public int FixedSize { get; set; } = 255;

        public bool IsFixed { get; set; }

        /// <summary>SQLite text always takes the empty string; kept for the callers.</summary>
        public bool AllowZeroLength { get; set; }

        public bool IsRequired { get; set; }

        public object DefaultValue { get; set; }

        /// <summary>
        /// The column as SQL. The type names are Jet's, and they read back as Jet's types (see
        /// FieldValue); an AUTOINCREMENT key is SQLite's INTEGER PRIMARY KEY.
        /// </summary>
        internal string ToSql(bool isNewTable)
        {
            if (Type == FieldTypeDefinition.AUTOINCREMENT && IsPrimaryKey && isNewTable)
                return $"{SqliteDatabase.Quote(Name)} INTEGER PRIMARY KEY AUTOINCREMENT";

            var sql = SqliteDatabase.Quote(Name) + " " + GetTypeName();
            if (IsPrimaryKey && isNewTable)
                sql += " PRIMARY KEY";
            // SQLite adds a NOT NULL column to a table only with a default.
            if (IsRequired && (isNewTable || DefaultValue != null))
                sql += " NOT NULL";
            if (DefaultValue != null)
                sql += " DEFAULT " + ToLiteral(FieldValue.ToDb(DefaultValue));
            return sql;
        }

        private string GetTypeName()
        {
            switch (Type)
            {
                case FieldTypeDefinition.AUTOINCREMENT:
                    return "COUNTER";
                case FieldTypeDefinition.INT:
                    return "SHORT";
                case FieldTypeDefinition.LONGINTEGER:
                    return "LONG";
                case FieldTypeDefinition.TEXT:
                    return $"TEXT({FixedSize})";
                default:
                    return Type.ToString();
            }
        }

        private static string ToLiteral(object value)
        {
            switch (value)
            {
                case string text:
                    return "'" + text.Replace("'", "''") + "'";
                case IFormattable number:
                    return number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }

    public sealed class TableDefinition
    {
        public TableDefinition(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IList<FieldDefinition> Fields { get; } = new List<FieldDefinition>();
    }

    /// <summary>
    /// Reads and changes the schema of a database: the tables and fields that the upgrades and
    /// MatrixDb.Create make.
    /// </summary>
    public sealed class DaoDatabaseDefinition
    {
        public DaoDatabaseDefinition(DaoDatabase database)
        {
            Database = database;
        }

        private DaoDatabase Database { get; }

        public bool HasTable(string table)
        {
            return Database.ExecuteScalar("SELECT COUNT(*) FROM sqlite_master WHERE type IN ('table', 'view') AND name = @p0 COLLATE NOCASE", table) is long count && count > 0;
        }

        public bool HasField(string table, string field) => GetFieldNames(table).Contains(field, StringComparer.OrdinalIgnoreCase);

        /// <summary>SQLite text always takes the empty string, so every field that exists does.</summary>
        public bool HasFieldAllowZeroLength(string table, string field) => HasField(table, field);

        public void AddTable(TableDefinition table)
        {
            var fields = table.Fields.Select(f => f.ToSql(true)).ToList();
            var keys = table.Fields.Where(f => f.IsPrimaryKey).ToList();
            if (keys.Count > 1)
            {
                // More than one key field: one PRIMARY KEY over them all.
                fields = table.Fields.Select(f => new FieldDefinition(f.Name, f.Type == FieldTypeDefinition.AUTOINCREMENT ? FieldTypeDefinition.LONGINTEGER : f.Type, false) { FixedSize = f.FixedSize, IsRequired = f.IsRequired, DefaultValue = f.DefaultValue }.ToSql(true)).ToList();
                fields.Add($"PRIMARY KEY ({string.Join(", ", keys.Select(k => SqliteDatabase.Quote(k.Name)))})");
            }
            Database.Execute($"CREATE TABLE {SqliteDatabase.Quote(table.Name)} ({string.Join(", ", fields)})");
        }

        public void DropTable(string table) => Database.Execute($"DROP TABLE {SqliteDatabase.Quote(table)}");

        public void AddField(string table, FieldDefinition field)
        {
            Database.Execute($"ALTER TABLE {SqliteDatabase.Quote(table)} ADD COLUMN {field.ToSql(false)}");
        }

        public void DropField(string table, string field)
        {
            Database.Execute($"ALTER TABLE {SqliteDatabase.Quote(table)} DROP COLUMN {SqliteDatabase.Quote(field)}");
        }

        /// <summary>
        /// Only AllowZeroLength is changed by the callers, and SQLite text always allows it, so
        /// there is nothing to write.
        /// </summary>
        public void ModifyField(string table, string field, string property, object value)
        {
            if (property != "AllowZeroLength")
                throw new NotSupportedException($"The field property {property} can't be changed.");
        }

        /// <summary>
        /// Jet names an index within its table, SQLite within the database: the index is found as
        /// the name or as "Table_Name". Jet's PrimaryKey index is SQLite's key itself, and an
        /// index that is not there is already dropped.
        /// </summary>
        public void DropIndex(string table, string index)
        {
            using (var recordset = Database.Query($"PRAGMA index_list({SqliteDatabase.Quote(table)})"))
            {
                foreach (var row in recordset)
                {
                    var name = (string)row["name"];
                    if ((string.Equals(name, index, StringComparison.OrdinalIgnoreCase) || string.Equals(name, table + "_" + index, StringComparison.OrdinalIgnoreCase))
                        && (string)row["origin"] == "c")
                    {
                        Database.Execute($"DROP INDEX {SqliteDatabase.Quote(name)}");
                        return;
                    }
                }
            }
        }

        private List<string> GetFieldNames(string table)
        {
            using (var recordset = Database.Query($"PRAGMA table_info({SqliteDatabase.Quote(table)})"))
            {
                return recordset.Select(row => (string)row["name"]).ToList();
            }
        }
    }
}
