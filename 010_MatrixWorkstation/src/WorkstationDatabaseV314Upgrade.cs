/*
 * Replaces the EmailSource table's SiteName with a 50-character Subject field that carries the
 * same value, drops StatusWindow, and adds a LinkedText yes/no field to Email. LinkedText is added
 * last, and its presence skips the whole step, so a finished run is not repeated.
 */
namespace Matrix.Workstation
{
    using Matrix.Common;
    using Matrix.Common.Db;

    internal sealed class WorkstationDatabaseV314Upgrade
    {
        public WorkstationDatabaseV314Upgrade(DaoDatabaseDefinition databaseDefinition, DaoDatabase database)
        {
            this.DatabaseDefinition = databaseDefinition;
            this.Database = database;
        }

        private DaoDatabaseDefinition DatabaseDefinition { get; }

        private DaoDatabase Database { get; }

        public void Upgrade()
        {
            this.Database.Open();
            try
            {
                if (this.DatabaseDefinition.HasField(@"Email", @"LinkedText")) return;

                var fieldDefinition = new FieldDefinition(@"Subject", FieldTypeDefinition.TEXT, false)
                {
                    FixedSize = 50
                };
                // The site name comes from the first EmailSource row, or is empty when the table
                // has no rows. It is read before SiteName is dropped, because the value is gone
                // afterwards.
                string siteName;
                using (var recordset = this.Database.GetRecordset("SELECT * FROM [EmailSource]"))
                {
                    siteName = recordset.IsEof ? string.Empty : recordset[@"SiteName"].ToString();
                }

                this.DatabaseDefinition.DropField(@"EmailSource", @"StatusWindow");
                this.DatabaseDefinition.DropField(@"EmailSource", @"SiteName");
                this.DatabaseDefinition.AddField(@"EmailSource", fieldDefinition);
                using (var recordset = this.Database.GetRecordset("SELECT * FROM [EmailSource]"))
                {
                    // Only the first row receives the saved name.
                    if (!recordset.IsEof)
                        recordset[@"Subject"] = siteName;
                }

                this.DatabaseDefinition.AddField(
                    @"Email",
                    new FieldDefinition(@"LinkedText", FieldTypeDefinition.YESNO, false));
            }
            finally
            {
                this.Database.Close();
            }
        }
    }
}
