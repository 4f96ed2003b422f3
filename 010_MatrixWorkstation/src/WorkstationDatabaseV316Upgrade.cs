/*
 * Adds an SMS yes/no field to Email, seeds a disabled placeholder printer and a default fire
 * output format when the Printer table is empty, and reworks the Modem table. Each part has its
 * own check, so the step can run against a database where some parts are already done. The
 * database is opened at the start and closed in the finally block.
 */
namespace Matrix.Workstation
{
    using System;

    using Matrix.Common;
    using Matrix.Common.Db;

    internal sealed class WorkstationDatabaseV316Upgrade
    {
        public WorkstationDatabaseV316Upgrade(DaoDatabaseDefinition databaseDefinition, DaoDatabase database)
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
                if (!this.DatabaseDefinition.HasField(@"Email", @"SMS"))
                {
                    this.DatabaseDefinition.AddField(
                        @"Email",
                        new FieldDefinition(@"SMS", FieldTypeDefinition.YESNO, false));
                }

                // isConfigured records whether the Printer table had rows. The Output and
                // OutputDetail inserts below run only in the same run that created the placeholder
                // printer.
                var isConfigured = true;
                var fireFormat = @"Default (Fire)".Translate(10006);
                using (var recordset = this.Database.GetRecordset(@"SELECT * FROM [Printer]"))
                {
                    if (recordset.IsEof)
                    {
                        isConfigured = false;
                        recordset.BeginNewRecord();
                        // The placeholder row is disabled and uses monitoring profile 1. Its start
                        // and stop are both set to today's date, and it uses the translated fire
                        // format name that the Output and OutputDetail rows below also use.
                        recordset[@"Location"] = @"Local".Translate(2455);
                        recordset[@"Disabled"] = true;
                        recordset[@"StartTime"] = DateTime.Today;
                        recordset[@"StopTime"] = DateTime.Today;
                        recordset[@"MonitoringProfile"] = 1;
                        recordset[@"OutputFormat"] = fireFormat;
                        recordset.EndNewRecord();
                    }
                }

                if (!isConfigured)
                {
                    // The Output row with this description is added only when none exists yet.
                    using (var recordset = this.Database.GetRecordset(@"SELECT * FROM [Output] WHERE [Description] ='{0}'", fireFormat))
                    {
                        if (recordset.IsEof)
                        {
                            recordset.BeginNewRecord();
                            recordset[@"Description"] = fireFormat;
                            recordset.EndNewRecord();
                        }
                    }

                    // Each field key becomes one OutputDetail row, with its position as Order
                    // starting at 1. FieldID 5 gets Order 1, FieldID 1 gets Order 2, and FieldID
                    // 12 gets Order 7.
                    var fieldKeys = new[] { 5, 1, 2, 4, 6, 7, 12 };
                    for (var i = 0; i < fieldKeys.Length; ++i)
                    {
                        var insertCommand = new SqlInsertCommand(@"OutputDetail");
                        insertCommand.Add(@"OutputFormat", fireFormat);
                        insertCommand.Add(@"Order", i + 1);
                        insertCommand.Add(@"FieldID", fieldKeys[i]);

                        this.Database.Execute(insertCommand.ToString());
                    }
                }

                // CommPort is dropped in this block, so its presence marks a Modem table not yet
                // reworked. MaxPerCall is added before the old fields go, then set to 10 on every
                // row.
                if (this.DatabaseDefinition.HasField(@"Modem", @"CommPort"))
                {
                    this.DatabaseDefinition.AddField(
                        @"Modem",
                        new FieldDefinition(@"MaxPerCall", FieldTypeDefinition.INT, false));
                    this.DatabaseDefinition.DropField(@"Modem", @"CommPort");
                    this.DatabaseDefinition.DropField(@"Modem", @"StatusWindow");
                    this.DatabaseDefinition.DropField(@"Modem", @"SpeakerState");
                    this.DatabaseDefinition.DropField(@"Modem", @"SpeakerVolume");
                    this.DatabaseDefinition.DropField(@"Modem", @"GroupTimeWin");

                    using (var recordset = this.Database.GetRecordset(@"SELECT * FROM [Modem]"))
                    {
                        while (!recordset.IsEof)
                        {
                            recordset[@"MaxPerCall"] = 10;
                            recordset.MoveNext();
                        }
                    }
                }
            }
            finally
            {
                this.Database.Close();
            }
        }
    }
}
