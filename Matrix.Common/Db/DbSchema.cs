/*
 * Builds table and field definitions through small factory helpers and applies them to a DAO
 * database, adding only what is missing. This lets the same definition list both create a new file
 * and bring an older one up to date. Apply reads the existing layout through
 * DaoDatabaseDefinition. For each table it either adds the whole table or adds just the fields its
 * existing table lacks; nothing here removes or changes a field.
 */
using System.Collections.Generic;
using System.Linq;

namespace Matrix.Common.Db
{
    /// <summary>The table definitions of the schemas that the code makes (MatrixDb.Create, MstStatDB.Create).</summary>
    internal static class DbSchema
    {
        /// <summary>Adds the tables, and the fields of existing tables, that are missing.</summary>
        public static void Apply(DaoDatabase database, IEnumerable<TableDefinition> tables)
        {
            var definition = new DaoDatabaseDefinition(database);
            foreach (var table in tables)
            {
                if (!definition.HasTable(table.Name))
                {
                    definition.AddTable(table);
                    // A newly added table already carries all its fields, so the per-field check
                    // below is skipped for it.
                    continue;
                }
                foreach (var field in table.Fields.Where(f => !definition.HasField(table.Name, f.Name)))
                {
                    definition.AddField(table.Name, field);
                }
            }
        }

        public static TableDefinition Table(string name, params FieldDefinition[] fields)
        {
            var table = new TableDefinition(name);
            foreach (var field in fields)
            {
                table.Fields.Add(field);
            }
            return table;
        }

        /// <summary>
        /// Key makes the auto-increment field and is the only helper here that passes true as the
        /// third argument.
        /// </summary>
        public static FieldDefinition Key(string name) => new FieldDefinition(name, FieldTypeDefinition.AUTOINCREMENT, true);

        /// <summary>
        /// Numeric and yes/no fields are given a default value of 0 or false.
        /// </summary>
        public static FieldDefinition Long(string name) => new FieldDefinition(name, FieldTypeDefinition.LONGINTEGER, false) { DefaultValue = 0 };

        public static FieldDefinition Double(string name) => new FieldDefinition(name, FieldTypeDefinition.DOUBLE, false) { DefaultValue = 0 };

        public static FieldDefinition YesNo(string name) => new FieldDefinition(name, FieldTypeDefinition.YESNO, false) { DefaultValue = false };

        /// <summary>
        /// Text and memo fields allow zero-length strings, so an empty string can be stored as well
        /// as null.
        /// </summary>
        public static FieldDefinition Text(string name) => new FieldDefinition(name, FieldTypeDefinition.TEXT, false) { AllowZeroLength = true };

        public static FieldDefinition Memo(string name) => new FieldDefinition(name, FieldTypeDefinition.MEMO, false) { AllowZeroLength = true };
    }
}
