/*
 * Works across the Matrix system database and the workstation database. First, when the Matrix
 * file exists, Email and Pager rows still on monitoring profile 1 move to the key of the Matrix
 * profile named by the translated Default. In the same part, the TestMonitoringContactDetails
 * table is created or relaxed and the Point Alias field is registered. Then, when the workstation
 * file exists, a TestMonitoringProfile profile is created in the Matrix database with one
 * assignment per device location, and its key is stored as a workstation parameter. If that
 * parameter already exists, it is instead brought in line with the profile's key. Each database is
 * opened only around the work on it.
 */
namespace Matrix.Workstation
{
    using System;

    using Matrix.Common;
    using Matrix.Common.Db;

    internal sealed class WorkstationDatabaseV430Upgrade
    {
        public WorkstationDatabaseV430Upgrade(DaoDatabaseDefinition databaseDefinition, DaoDatabase database, IMatrixFileSystem fileSystem)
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
                using (var matrixDatabase = new DaoDatabase(this.FileSystem.LiveSystem.MatrixDbFile, MatrixDb.MatDBPwd))
                {
                    matrixDatabase.Open();
                    // Single quotes in the translated name are doubled so the name stays a valid
                    // SQL string literal.
                    var defaultProfileRecordset = matrixDatabase.GetRecordset($@"SELECT * FROM [MonitoringProfiles] WHERE [Name] = '{@"Default".Translate(2453).Replace("'", "''")}'");
                    if (!defaultProfileRecordset.IsEof)
                    {
                        // ProfileKey is read as text and parsed to an int before the update uses
                        // it.
                        var defaultProfileKeyValue = int.Parse(defaultProfileRecordset[@"ProfileKey"].ToString());
                        this.Database.Open();
                        // Only rows whose MonitoringProfile is 1 change. With a Default profile
                        // key of 7, a row at 1 becomes 7 and a row at 3 stays at 3.
                        this.Database.Execute(new SqlUpdateCommand(@"Email", @"[MonitoringProfile]=1").Add(@"MonitoringProfile", defaultProfileKeyValue).ToString());
                        this.Database.Execute(new SqlUpdateCommand(@"Pager", @"[MonitoringProfile]=1").Add(@"MonitoringProfile", defaultProfileKeyValue).ToString());
                        this.Database.Close();
                    }

                    matrixDatabase.Close();
                }

                // This table work sits inside the Matrix file check, so it runs only when that
                // file exists.
                this.Database.Open();
                try
                {
                    if (!this.DatabaseDefinition.HasTable(@"TestMonitoringContactDetails"))
                    {
                        var tableDefinition = new TableDefinition(@"TestMonitoringContactDetails");
                        tableDefinition.Fields.Add(new FieldDefinition(@"ID", FieldTypeDefinition.LONGINTEGER, false));
                        tableDefinition.Fields.Add(new FieldDefinition(@"UserName", FieldTypeDefinition.TEXT, false));
                        tableDefinition.Fields.Add(new FieldDefinition(@"ContactNo", FieldTypeDefinition.TEXT, false));
                        tableDefinition.Fields.Add(new FieldDefinition(@"EmailID", FieldTypeDefinition.TEXT, false));
                        tableDefinition.Fields.Add(new FieldDefinition(@"Description", FieldTypeDefinition.TEXT, false) { AllowZeroLength = true });
                        tableDefinition.Fields.Add(new FieldDefinition(@"TimeOut", FieldTypeDefinition.LONGINTEGER, false));
                        tableDefinition.Fields.Add(new FieldDefinition(@"TimeOutStartTime", FieldTypeDefinition.DATETIME, false));
                        tableDefinition.Fields.Add(new FieldDefinition(@"UserID", FieldTypeDefinition.LONGINTEGER, false));
                        this.DatabaseDefinition.AddTable(tableDefinition);
                    }

                    // A Description field that does not yet allow zero-length text is changed to
                    // allow it, matching the field defined above.
                    if (this.DatabaseDefinition.HasField(@"TestMonitoringContactDetails", @"Description")
                        && !this.DatabaseDefinition.HasFieldAllowZeroLength(@"TestMonitoringContactDetails", @"Description"))
                    {
                        this.DatabaseDefinition.ModifyField(@"TestMonitoringContactDetails", @"Description", @"AllowZeroLength", true);
                    }

                    // The interpolation inserts the literal 3, so this looks for FieldID 3. When
                    // no such row exists, the field is added to AvailableFields and given Order 9
                    // in the Default (Fire) output format.
                    using var recordset = this.Database.GetRecordset($@"SELECT * FROM [AvailableFields] WHERE [FieldID]={3}");
                    if (recordset != null && recordset.IsEof)
                    {
                        var command = new SqlInsertCommand(@"AvailableFields");
                        command.Add(@"FieldID", 3);
                        command.Add(@"ResNum", 6094);
                        command.Add(@"FieldName", @"Point Alias");
                        this.Database.Execute(command.ToString());

                        command = new SqlInsertCommand(@"OutputDetail");
                        command.Add(@"FieldID", 3);
                        command.Add(@"Order", 9);
                        command.Add(@"OutputFormat", @"Default (Fire)");
                        this.Database.Execute(command.ToString());
                    }
                }
                finally
                {
                    this.Database.Close();
                }
            }

            // This part uses its own connection to the workstation file and runs whether or not
            // the Matrix file exists, though each branch below needs that file.
            if (this.FileSystem.FileExists(this.FileSystem.LiveData.WorkstationDbFile))
            {
                using var workstationDatabase = new DaoDatabase(this.FileSystem.LiveData.WorkstationDbFile, MatrixDb.MatDBPwd);
                // The same string is both the WorkstationParameter key and the name of the Matrix
                // monitoring profile it points to.
                var parameterKey = @"TestMonitoringProfile";
                workstationDatabase.Open();
                var recordset = workstationDatabase.GetRecordset($@"SELECT * FROM [WorkstationParameter] WHERE [ParamKey] = '{parameterKey}'");
                // With no stored parameter, a new profile is created, but only when the Matrix
                // database has no profile of that name yet. If it already has one, this branch
                // does nothing.
                if (recordset.IsEof)
                {
                    if (this.FileSystem.FileExists(this.FileSystem.LiveSystem.MatrixDbFile))
                    {
                        using (var matrixDatabase = new DaoDatabase(this.FileSystem.LiveSystem.MatrixDbFile, MatrixDb.MatDBPwd))
                        {
                            matrixDatabase.Open();
                            if (matrixDatabase.GetRecordset($@"SELECT * FROM [MonitoringProfiles] WHERE [Name] = '{parameterKey}'").IsEof)
                            {
                                var command = new SqlInsertCommand(@"MonitoringProfiles");
                                command.Add(@"Name", parameterKey);
                                matrixDatabase.Execute(command.ToString());
                                // The new profile's key is read back by name from the first column
                                // of the matching row, so the insert has to come first.
                                var newKey = matrixDatabase.GetRecordset($@"SELECT * FROM [MonitoringProfiles] WHERE [Name] = '{parameterKey}'")[0];
                                using (var devLocationRecordset = matrixDatabase.GetRecordset(@"SELECT * FROM [DeviceLocations]"))
                                {
                                    // Every device location gets one MonitoringAssignments row for
                                    // the new profile, with Status 0 and the location's first
                                    // column as LocationKey.
                                    while (!devLocationRecordset.IsEof)
                                    {
                                        command = new SqlInsertCommand(@"MonitoringAssignments");
                                        command.Add(@"ProfileKey", newKey);
                                        command.Add(@"Status", 0);
                                        command.Add(@"LocationKey", devLocationRecordset[0]);
                                        matrixDatabase.Execute(command.ToString());
                                        devLocationRecordset.MoveNext();
                                    }
                                }

                                matrixDatabase.Close();
                                command = new SqlInsertCommand(@"WorkstationParameter");
                                command.Add(@"ParamKey", parameterKey);
                                // The profile key is stored under the parameter key. A
                                // contact-details row with that key as ID and UserID 0 is then
                                // added, but only if the table has no rows.
                                command.Add(@"ParamValue", newKey);
                                workstationDatabase.Execute(command.ToString());
                                using (var recordSet = workstationDatabase.GetRecordset(@"SELECT * FROM [TestMonitoringContactDetails]"))
                                {
                                    if (recordSet.IsEof)
                                    {
                                        command = new SqlInsertCommand(@"TestMonitoringContactDetails");
                                        command.Add(@"ID", newKey);
                                        command.Add(@"UserID", 0);
                                        workstationDatabase.Execute(command.ToString());
                                    }
                                }

                                workstationDatabase.Close();
                            }
                        }
                    }
                }
                else if (this.FileSystem.FileExists(this.FileSystem.LiveSystem.MatrixDbFile))
                {
                    // When the parameter already exists, the second column of its row is compared
                    // as an integer with the Matrix profile's key and rewritten when they differ.
                    // For example, a stored 4 against a key of 9 becomes 9, and equal values are
                    // left untouched.
                    using var matrixDatabase = new DaoDatabase(this.FileSystem.LiveSystem.MatrixDbFile, MatrixDb.MatDBPwd);
                    matrixDatabase.Open();
                    var recordSet = matrixDatabase.GetRecordset($@"SELECT * FROM [MonitoringProfiles] WHERE [Name] = '{parameterKey}'");
                    if (!recordSet.IsEof)
                    {
                        var newKey = recordSet[0];
                        matrixDatabase.Close();
                        if (int.Parse(recordset[1].ToString()) != int.Parse(newKey.ToString()))
                        {
                            workstationDatabase.Open();
                            var command = new SqlUpdateCommand(@"WorkstationParameter", @"[ParamKey]='" + parameterKey + @"'");
                            command.Add(@"ParamValue", newKey);
                            workstationDatabase.Execute(command.ToString());
                            workstationDatabase.Close();
                            return;
                        }
                    }
                    else
                    {
                        matrixDatabase.Close();
                    }
                }
            }
        }
    }
}
