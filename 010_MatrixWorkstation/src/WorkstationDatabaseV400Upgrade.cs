/*
 * Adds a WorkstationParameter key/value table and the EmailSource user name, password, port and
 * SSL fields. The table is created whenever it is missing, before the Username check, so it
 * appears even when the email fields already exist. The database is closed in the finally block on
 * every path.
 */
namespace Matrix.Workstation
{
    using Matrix.Common;
    using Matrix.Common.Db;

    internal sealed class WorkstationDatabaseV400Upgrade
    {
        public WorkstationDatabaseV400Upgrade(DaoDatabaseDefinition databaseDefinition, DaoDatabase database)
        {
            this.Database = database;
            this.DatabaseDefinition = databaseDefinition;
        }

        private DaoDatabase Database { get; }

        private DaoDatabaseDefinition DatabaseDefinition { get; }

        public void Upgrade()
        {
            this.Database.Open();
            try
            {
                if (!this.DatabaseDefinition.HasTable(@"WorkstationParameter"))
                {
                    var tableDefinition = new TableDefinition(@"WorkstationParameter");
                    tableDefinition.Fields.Add(new FieldDefinition(@"ParamKey", FieldTypeDefinition.TEXT, false) { AllowZeroLength = true });
                    // ParamValue is binary, and both fields accept zero-length values.
                    tableDefinition.Fields.Add(new FieldDefinition(@"ParamValue", FieldTypeDefinition.VARBINARY, false) { AllowZeroLength = true });
                    this.DatabaseDefinition.AddTable(tableDefinition);
                }

                // Username is the first of the email fields added, so its presence means they are
                // already in place.
                if (this.DatabaseDefinition.HasField(@"EmailSource", @"Username")) return;

                this.DatabaseDefinition.AddField(@"EmailSource", new FieldDefinition(@"Username", FieldTypeDefinition.TEXT, false) { FixedSize = 255, IsFixed = false });
                this.DatabaseDefinition.AddField(@"EmailSource", new FieldDefinition(@"Password", FieldTypeDefinition.TEXT, false) { FixedSize = 255, IsFixed = false });
                this.DatabaseDefinition.AddField(@"EmailSource", new FieldDefinition(@"Port", FieldTypeDefinition.LONGINTEGER, false) { DefaultValue = 25, IsRequired = true });
                this.DatabaseDefinition.AddField(@"EmailSource", new FieldDefinition(@"SSL", FieldTypeDefinition.YESNO, false) { DefaultValue = false, IsRequired = true });

                // Sets Port to 25 through an update built with only the table name, without the
                // condition string that the two-argument updates in other steps take.
                var command = new SqlUpdateCommand(@"EmailSource");
                command.Add(@"Port", 25);
                this.Database.Execute(command.ToString());
            }
            finally
            {
                this.Database.Close();
            }
        }
    }
}
