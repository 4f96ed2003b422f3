/*
 * Creates the SmokeControlLockOut table when it is missing and otherwise changes nothing, so a
 * repeat run does nothing. The table holds an auto-increment ID, a Network number, Node and Device
 * text, and a LocalControl flag that defaults to false. The database is opened here and closed in
 * the finally block even if table creation throws.
 */
namespace Matrix.Workstation
{
    using Matrix.Common;
    using Matrix.Common.Db;

    internal sealed class WorkstationDatabaseV422Upgrade
    {
        public WorkstationDatabaseV422Upgrade(DaoDatabaseDefinition databaseDefinition, DaoDatabase database)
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
                if (!this.DatabaseDefinition.HasTable(@"SmokeControlLockOut"))
                {
                    var tableDefinition = new TableDefinition(@"SmokeControlLockOut");
                    tableDefinition.Fields.Add(new FieldDefinition(@"ID", FieldTypeDefinition.AUTOINCREMENT, true));
                    tableDefinition.Fields.Add(new FieldDefinition(@"Network", FieldTypeDefinition.LONGINTEGER, false));
                    tableDefinition.Fields.Add(new FieldDefinition(@"Node", FieldTypeDefinition.TEXT, false));
                    tableDefinition.Fields.Add(new FieldDefinition(@"Device", FieldTypeDefinition.TEXT, false));
                    tableDefinition.Fields.Add(new FieldDefinition(@"LocalControl", FieldTypeDefinition.YESNO, false) { DefaultValue = false });
                    this.DatabaseDefinition.AddTable(tableDefinition);
                }
            }
            finally
            {
                this.Database.Close();
            }
        }
    }
}
