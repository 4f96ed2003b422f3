/*
 * Adds the SmokeControLKeyConfiguration table, a WorkstationLabel field on SmokeControlLockOut and
 * a Description field on TestMonitoringContactDetails, each only when missing, then copies AR
 * files. All of it runs only when the Matrix system database file exists. The workstation database
 * is opened inside the Matrix database's using block and closed in the finally block.
 */
namespace Matrix.Workstation
{
    using System;

    using Matrix.Common;
    using Matrix.Common.Db;

    internal sealed class WorkstationDatabaseV450Upgrade
    {
        public WorkstationDatabaseV450Upgrade(DaoDatabaseDefinition databaseDefinition, DaoDatabase database, IMatrixFileSystem fileSystem)
        {
            this.Database = database;
            this.DatabaseDefinition = databaseDefinition;
            this.FileSystem = fileSystem;
        }

        private DaoDatabase Database { get; }

        private DaoDatabaseDefinition DatabaseDefinition { get; }

        private IMatrixFileSystem FileSystem { get; }

        public void Upgrade()
        {
            if (this.FileSystem.FileExists(this.FileSystem.LiveSystem.MatrixDbFile))
            {
                using (new DaoDatabase(this.FileSystem.LiveSystem.MatrixDbFile, MatrixDb.MatDBPwd))
                {
                    this.Database.Open();
                    try
                    {
                        if (!this.DatabaseDefinition.HasTable(@"SmokeControLKeyConfiguration"))
                        {
                            var tableDefinition = new TableDefinition(@"SmokeControLKeyConfiguration");
                            tableDefinition.Fields.Add(new FieldDefinition(@"ID", FieldTypeDefinition.AUTOINCREMENT, true));
                            tableDefinition.Fields.Add(new FieldDefinition(@"Network", FieldTypeDefinition.LONGINTEGER, false));
                            tableDefinition.Fields.Add(new FieldDefinition(@"Node", FieldTypeDefinition.TEXT, false));
                            tableDefinition.Fields.Add(new FieldDefinition(@"Module", FieldTypeDefinition.TEXT, false));
                            this.DatabaseDefinition.AddTable(tableDefinition);
                        }

                        // SmokeControlLockOut is the table that WorkstationDatabaseV422Upgrade
                        // creates. The label field is variable-length text of up to 255
                        // characters.
                        if (!this.DatabaseDefinition.HasField(@"SmokeControlLockOut", "WorkstationLabel"))
                        {
                            this.DatabaseDefinition.AddField(@"SmokeControlLockOut", new FieldDefinition(@"WorkstationLabel", FieldTypeDefinition.TEXT, false) { FixedSize = 255, IsFixed = false });
                        }

                        // Description gets the same zero-length setting that
                        // WorkstationDatabaseV430Upgrade gives the field when it creates the
                        // table, so tables made either way end up alike.
                        if (!this.DatabaseDefinition.HasField(@"TestMonitoringContactDetails", @"Description"))
                        {
                            this.DatabaseDefinition.AddField(@"TestMonitoringContactDetails", new FieldDefinition(@"Description", FieldTypeDefinition.TEXT, false) { AllowZeroLength = true });
                        }

                        // Any exception from the copy is logged as a permission problem and not
                        // rethrown. The fields above stay added and the database is still closed.
                        try
                        {
                            new CopyingFiles().CopyARFiles();
                        }
                        catch (Exception)
                        {
                            LoggerProvider.Current.Log(@"Workstation : Admin permission required to copy AR files", true);
                        }
                    }
                    finally
                    {
                        this.Database.Close();
                    }
                }
            }
        }
    }
}
