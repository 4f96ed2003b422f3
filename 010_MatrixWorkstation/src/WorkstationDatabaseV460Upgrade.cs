/*
 * Adds a ScreenShot yes/no field, defaulting to false, to the Email table when it is missing. The
 * early return still passes through the finally block, so the database opened here is closed on
 * both paths.
 */
namespace Matrix.Workstation
{
    using Matrix.Common.Db;

    internal sealed class WorkstationDatabaseV460Upgrade
    {
        public WorkstationDatabaseV460Upgrade(DaoDatabaseDefinition databaseDefinition, DaoDatabase database)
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
                if (this.DatabaseDefinition.HasField(@"Email", @"ScreenShot")) return;
                this.DatabaseDefinition.AddField(@"Email", new FieldDefinition(@"ScreenShot", FieldTypeDefinition.YESNO, false) { DefaultValue = false });
            }
            finally
            {
                this.Database.Close();
            }
        }
    }
}
