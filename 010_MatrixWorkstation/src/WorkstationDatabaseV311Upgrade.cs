/*
 * Moves the workstation database's output formats from a numeric OutputKey link to a text
 * OutputFormat field holding the matching Output row's Description. It runs only while Output
 * still has OutputKey, and that field is dropped last, so a completed run is skipped next time.
 * Obsolete indexes and fields on Email, Pager and Printer go first. Then a key-to-description map
 * is read from Output and copied into each linked table before that table's OutputKey is dropped.
 * The database is opened here and closed in the finally block, including on the early return.
 */
namespace Matrix.Workstation
{
    using System.Collections.Generic;

    using Matrix.Common;
    using Matrix.Common.Db;

    internal sealed class WorkstationDatabaseV311Upgrade
    {
        public WorkstationDatabaseV311Upgrade(DaoDatabaseDefinition databaseDefinition, DaoDatabase database)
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
                if (!this.DatabaseDefinition.HasField(@"Output", @"OutputKey")) return;

                // Each index is dropped before the field it covers, for example the EmailID index
                // before the EmailID field.
                this.DatabaseDefinition.DropIndex(@"UserDefined", @"OutputKey");
                this.DatabaseDefinition.DropIndex(@"Email", @"PrimaryKey");
                this.DatabaseDefinition.DropIndex(@"Email", @"EmailID");
                this.DatabaseDefinition.DropField(@"Email", @"EmailID");
                this.DatabaseDefinition.DropField(@"Email", @"SendAck");
                this.DatabaseDefinition.DropField(@"Email", @"OutputType");
                this.DatabaseDefinition.DropIndex(@"Pager", @"PrimaryKey");
                this.DatabaseDefinition.DropIndex(@"Pager", @"PagerID");
                this.DatabaseDefinition.DropField(@"Pager", @"PagerID");
                this.DatabaseDefinition.DropField(@"Pager", @"SendAck");
                this.DatabaseDefinition.DropField(@"Pager", @"OutputType");
                this.DatabaseDefinition.DropIndex(@"Printer", @"PrimaryKey");
                this.DatabaseDefinition.DropIndex(@"Printer", @"PrinterID");
                this.DatabaseDefinition.DropIndex(@"Printer", @"OutputKey");
                this.DatabaseDefinition.DropField(@"Printer", @"PrinterID");
                this.DatabaseDefinition.DropField(@"Printer", @"PrinterName");
                this.DatabaseDefinition.DropField(@"Printer", @"SendAck");
                this.DatabaseDefinition.DropField(@"Printer", @"OutputType");

                // The map has to be read before any OutputKey field is dropped. A duplicate
                // OutputKey in Output makes Dictionary.Add throw.
                var outputMap = new Dictionary<int, string>();
                using (var recordset = this.Database.GetRecordset(@"SELECT * FROM [Output]"))
                {
                    while (!recordset.IsEof)
                    {
                        outputMap.Add((int)recordset["OutputKey"], recordset["Description"].ToString());
                        recordset.MoveNext();
                    }
                }

                foreach (var tableName in new[] { @"OutputDetail", @"UserDefined", @"Email", @"Pager", @"Printer" })
                {
                    // Each of the five tables gets a 50-character text field that allows
                    // zero-length values.
                    var fieldDefinition = new FieldDefinition(@"OutputFormat", FieldTypeDefinition.TEXT, false)
                    {
                        FixedSize = 50,
                        AllowZeroLength = true
                    };
                    this.DatabaseDefinition.AddField(tableName, fieldDefinition);

                    using (var recordset = this.Database.GetRecordset(string.Format(@"SELECT * FROM [{0}]", tableName)))
                    {
                        while (!recordset.IsEof)
                        {
                            // A row whose OutputKey has no Output row gets null, the dictionary
                            // default for a string.
                            recordset[@"OutputFormat"] = outputMap.GetValueOrDefault((int)recordset[@"OutputKey"]);
                            recordset.MoveNext();
                        }
                    }

                    // This drop waits until every row of the table has been filled, because the
                    // fill reads this field.
                    this.DatabaseDefinition.DropField(tableName, @"OutputKey");
                }

                this.DatabaseDefinition.DropField(@"Output", @"OutputKey");
            }
            finally
            {
                this.Database.Close();
            }
        }
    }
}
