/*
 * Reads and writes the workstation's settings in its SQLite file, one call at a time. Every public
 * method runs its statements inside Use, which closes the connection when the action ends, even on
 * an exception. CreateCommand reopens the file for the next statement. Records kept by name
 * (e-mails, pagers) are written as a delete followed by an insert. Single-row settings (e-mail
 * server, modem, printer) go through WriteRow, and the smoke-control rows go through WriteById. An
 * output format spans three tables, Output, OutputDetail and UserDefined, joined by the format's
 * name. Reads copy every value into a list before the file is closed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static Matrix.Common.Db.DbSchema;

namespace Matrix.Common.Db
{
    /// <summary>
    /// The workstation's own database: its parameters, where events are printed, e-mailed and
    /// paged and in which output format, the smoke-control lock-out and key devices and the test
    /// monitoring contact.
    /// </summary>
    public interface IWorkstationDB
    {
        WorkstationParameter GetParameter(string key);

        void Write(WorkstationParameter parameter);

        TestMonitoringContactDetails GetTestMonitoringContactDetails();

        void UpdateTestMonitoringContactDetails(TestMonitoringContactDetails contactDetails);

        EmailServerConfig GetEmailServerConfig();

        void Write(EmailServerConfig emailServer);

        IEnumerable<Email> GetEmails();

        Email Write(Email email);

        void DeleteEmail(Email email);

        IEnumerable<TapPager> GetTapPagers();

        void Write(TapPager pager);

        void DeleteTapPager(TapPager pager);

        TapPagerModem GetTapPagerModem();

        void Write(TapPagerModem modem);

        Printer GetPrinter();

        void Write(Printer printer);

        IEnumerable<IOutputFormat> GetOutputFormats();

        /// <summary>The format of that name, or null.</summary>
        IOutputFormat GetOutputFormat(string name);

        OutputFormat Write(OutputFormat outputFormat);

        void DeleteOutputFormat(IOutputFormat outputFormat);

        IEnumerable<OutputFormatFieldName> GetOutputFormatFieldNames();

        /// <summary>The field of that OutputFormatFieldType, or null.</summary>
        OutputFormatFieldName GetOutputFormatFieldName(int fieldType);

        IEnumerable<SmokeControlLockOutDevice> GetSmokeControlLockOutDevices();

        /// <summary>Stores the device under its Id, or as a new one when its Id is 0.</summary>
        void Write(SmokeControlLockOutDevice device);

        void DeleteSmokeControlLockOutDevice(SmokeControlLockOutDevice device);

        IEnumerable<SmokeControlKeyConfiguration> GetSmokeControlKeyConfiguration();

        /// <summary>Stores the configuration under its Id, or as a new one when its Id is 0.</summary>
        void WriteKeyConfiguration(SmokeControlKeyConfiguration keyConfiguration);

        void DeleteSmokeControlKeyConfiguration(SmokeControlKeyConfiguration keyConfiguration);
    }

    /// <summary>
    /// The workstation's own database (Workstation.mdb). Each call closes the file again, as the
    /// callers keep the object without disposing it. E-mails and pagers are stored by name, output
    /// formats by name (Output.Description), the printer, the modem and the e-mail server as the
    /// one row of their tables.
    /// </summary>
    public sealed class WorkstationDB : IWorkstationDB
    {
        /// <summary>
        /// The table name, as written here, that the key configuration's read, write and delete all
        /// use.
        /// </summary>
        private const string KeyConfigurationTable = "SmokeControLKeyConfiguration";

        public WorkstationDB(string filePath)
        {
            Database = new DaoDatabase(filePath);
        }

        /// <summary>The workstation's databases take the system database's configured password.</summary>
        public static string WorkStationPwd => MatrixDb.MatDBPwd;

        /// <summary>The history database's configured password.</summary>
        public static string HistoryPwd => DecryptConfiguration.Decrypt("historyDbPw");

        /// <summary>SQLite files have no password, so none is encrypted.</summary>
        public static bool isDatabaseEncrypted(string filePath) => false;

        private DaoDatabase Database { get; }

        /// <summary>
        /// Makes the template Workstation.mdb that a new workstation starts from: the tables as
        /// they were before version 3.11 and the fields that formats can print. The workstation's
        /// upgrades (WorkstationDatabaseV311Upgrade ...) bring it to the current tables.
        /// </summary>
        public static void Create(string filePath)
        {
            // The fields of each table as Table(...) lists them. Time fields are DATETIME.
            using (var database = new DaoDatabase(filePath, null, false, true))
            {
                Apply(database, new[]
                {
                    Table("Output", Long("OutputKey"), Text("Description")),
                    Table("OutputDetail", Long("OutputKey"), Long("Order"), Long("FieldID")),
                    Table("UserDefined", Long("OutputKey"), Long("StatusClass"), Text("Text")),
                    Table("AvailableFields", Long("FieldID"), Long("ResNum"), Text("FieldName")),
                    Table("Email", Long("EmailID"), YesNo("SendAck"), Long("OutputType"), Long("OutputKey"), Text("Name"), Text("EmailAddress"),
                        YesNo("Disabled"), YesNo("AllDay"), Time("StartTime"), Time("StopTime"), Long("MonitoringProfile")),
                    Table("Pager", Long("PagerID"), YesNo("SendAck"), Long("OutputType"), Long("OutputKey"), Text("Name"), Text("PhoneNumber"), Text("Pin"),
                        YesNo("Disabled"), YesNo("AllDay"), Time("StartTime"), Time("StopTime"), Long("MonitoringProfile")),
                    Table("Printer", Long("PrinterID"), Text("PrinterName"), YesNo("SendAck"), Long("OutputType"), Long("OutputKey"), Text("Location"),
                        YesNo("Disabled"), Time("StartTime"), Time("StopTime"), Long("MonitoringProfile")),
                    Table("EmailSource", Text("SmtpServer"), Text("ReturnAddress"), Text("SiteName"), YesNo("StatusWindow")),
                    Table("Modem", Long("DialingDelay"), Long("RetryDelay"), Long("RetryCount"), Long("TimeOut"), Long("CommPort"), YesNo("StatusWindow"),
                        YesNo("SpeakerState"), Long("SpeakerVolume"), Long("GroupTimeWin"))
                });

                // Point (the point alias) is added by the 4.30 upgrade.
                if (database.ExecuteScalar("SELECT COUNT(*) FROM [AvailableFields]") is long count && count == 0)
                {
                    // FieldID is the OutputFormatFieldType value whose name matches, and ResNum is
                    // 0. The COUNT check means these rows are added only to an empty table, so
                    // running Create again adds no duplicates. ExecuteScalar returns SQLite's raw
                    // long, which is why the count is matched as long.
                    foreach (var name in new[] { "Network", "Node", "Address", "Date", "DeviceType", "State", "CardNumber", "CardTime", "CardAccessCode", "StatusClass", "ActionDescription" })
                        database.ExecuteNonQuery("INSERT INTO [AvailableFields] ([FieldID], [ResNum], [FieldName]) VALUES (@p0, 0, @p1)", (int)Enum.Parse(typeof(OutputFormatFieldType), name), name);
                }
            }
        }

        /// <summary>The row of WorkstationParameter with the key, or null.</summary>
        public WorkstationParameter GetParameter(string key)
        {
            return Use(() =>
            {
                // ExecuteScalar turns DBNull into null, so a null ParamValue reads the same as a
                // missing key.
                var value = Database.ExecuteScalar("SELECT [ParamValue] FROM [WorkstationParameter] WHERE [ParamKey] = @p0", key);
                return value == null ? null : new WorkstationParameter(key, Convert.ToString(value, CultureInfo.InvariantCulture));
            });
        }

        public void Write(WorkstationParameter parameter)
        {
            Use(() =>
            {
                // Deleting before inserting keeps at most one row per key. Both statements run on
                // one connection, but not in a transaction.
                Database.ExecuteNonQuery("DELETE FROM [WorkstationParameter] WHERE [ParamKey] = @p0", parameter.Key);
                return Database.ExecuteNonQuery("INSERT INTO [WorkstationParameter] ([ParamKey], [ParamValue]) VALUES (@p0, @p1)", parameter.Key, parameter.Value);
            });
        }

        /// <summary>The first contact, or null when there is none.</summary>
        public TestMonitoringContactDetails GetTestMonitoringContactDetails()
        {
            return Read(rs =>
            {
                // Only the first row is used. UserID and TimeOut read as 0 when null, and the
                // start time reads as DateTime.MinValue when null.
                var details = new TestMonitoringContactDetails
                {
                    Id = (int)rs["ID"],
                    UserID = (int?)rs["UserID"] ?? 0,
                    UserName = (string)rs["UserName"],
                    ContactNo = (string)rs["ContactNo"],
                    EmailID = (string)rs["EmailID"],
                    Description = (string)rs["Description"],
                    TimeOut = (int?)rs["TimeOut"] ?? 0,
                    StartTime = (DateTime?)rs["TimeOutStartTime"] ?? DateTime.MinValue
                };
                // TimeOut counts hours. Example: a start of 10:00 with TimeOut 2 gives an EndTime
                // of 12:00.
                details.EndTime = details.StartTime.AddHours(details.TimeOut);
                return details;
            }, "SELECT * FROM [TestMonitoringContactDetails]").FirstOrDefault();
        }

        public void UpdateTestMonitoringContactDetails(TestMonitoringContactDetails contactDetails)
        {
            // The Id is @p0 and matches the WHERE clause; the fields are @p1 to @p7 in the order
            // passed. When no row has that ID, nothing changes.
            Execute("UPDATE [TestMonitoringContactDetails] SET [UserID] = @p1, [UserName] = @p2, [ContactNo] = @p3, [EmailID] = @p4, [Description] = @p5, [TimeOut] = @p6, [TimeOutStartTime] = @p7 WHERE [ID] = @p0",
                contactDetails.Id, contactDetails.UserID, contactDetails.UserName, contactDetails.ContactNo, contactDetails.EmailID, contactDetails.Description, contactDetails.TimeOut, contactDetails.StartTime);
        }

        public EmailServerConfig GetEmailServerConfig()
        {
            // Only the first row is used. A null Port reads as 25 and a null SSL reads as false;
            // null is returned when the table is empty.
            return Read(rs => new EmailServerConfig((string)rs["SmtpServer"], (string)rs["Subject"], (string)rs["ReturnAddress"], (int?)rs["Port"] ?? 25,
                (string)rs["Username"], (string)rs["Password"], (bool?)rs["SSL"] ?? false), "SELECT * FROM [EmailSource]").FirstOrDefault();
        }

        public void Write(EmailServerConfig emailServer)
        {
            // The subject is stored in the Subject field.
            WriteRow("EmailSource", new[] { "SmtpServer", "Subject", "ReturnAddress", "Port", "Username", "Password", "SSL" },
                emailServer.SmtpServer, emailServer.SubjectLine, emailServer.ReturnAddress, emailServer.Port, emailServer.Username, emailServer.Password, emailServer.IsSsl);
        }

        public IEnumerable<Email> GetEmails()
        {
            // LinkedText, SMS and ScreenShot read as false when null. Disabled and AllDay are
            // unboxed directly, so they must hold a value.
            return Read(rs => new Email((string)rs["Name"], (string)rs["EmailAddress"], (bool?)rs["LinkedText"] ?? false, (bool?)rs["SMS"] ?? false, (bool)rs["Disabled"],
                (bool)rs["AllDay"], (DateTime?)rs["StartTime"], (DateTime?)rs["StopTime"], (int?)rs["MonitoringProfile"], (string)rs["OutputFormat"], (bool?)rs["ScreenShot"] ?? false),
                "SELECT * FROM [Email] ORDER BY [Name]");
        }

        public Email Write(Email email)
        {
            // Deleting by name first means a second e-mail with the same name replaces the first.
            // The instance passed in is returned unchanged.
            DeleteEmail(email);
            // EndTime is stored in the StopTime field, which GetEmails reads back as the stop
            // time.
            Execute("INSERT INTO [Email] ([Name], [EmailAddress], [LinkedText], [SMS], [Disabled], [AllDay], [StartTime], [StopTime], [MonitoringProfile], [OutputFormat], [ScreenShot]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                email.Name, email.EmailAddress, email.LinkedText, email.Sms, email.Disabled, email.AllDay, email.StartTime, email.EndTime, email.MonitoringProfileKey, email.OutputFormatName, email.ScreenShot);
            return email;
        }

        /// <summary>
        /// Removes every row with that name.
        /// </summary>
        public void DeleteEmail(Email email) => Execute("DELETE FROM [Email] WHERE [Name] = @p0", email.Name);

        public IEnumerable<TapPager> GetTapPagers()
        {
            return Read(rs => new TapPager((string)rs["Name"], (string)rs["PhoneNumber"], (string)rs["Pin"], (bool)rs["Disabled"], (bool)rs["AllDay"],
                (DateTime?)rs["StartTime"], (DateTime?)rs["StopTime"], (int?)rs["MonitoringProfile"], (string)rs["OutputFormat"]), "SELECT * FROM [Pager] ORDER BY [Name]");
        }

        public void Write(TapPager pager)
        {
            // Replaces any pager of the same name, as Write(Email) does; EndTime goes to StopTime.
            DeleteTapPager(pager);
            Execute("INSERT INTO [Pager] ([Name], [PhoneNumber], [Pin], [Disabled], [AllDay], [StartTime], [StopTime], [MonitoringProfile], [OutputFormat]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                pager.Name, pager.PhoneNumber, pager.Pin, pager.Disabled, pager.AllDay, pager.StartTime, pager.EndTime, pager.MonitoringProfileKey, pager.OutputFormatName);
        }

        public void DeleteTapPager(TapPager pager) => Execute("DELETE FROM [Pager] WHERE [Name] = @p0", pager.Name);

        public TapPagerModem GetTapPagerModem()
        {
            // All four fields are unboxed directly as int, so each must hold a value. Null is
            // returned when the table is empty.
            return Read(rs => new TapPagerModem((int)rs["DialingDelay"], (int)rs["RetryDelay"], (int)rs["RetryCount"], (int)rs["TimeOut"]), "SELECT * FROM [Modem]").FirstOrDefault();
        }

        public void Write(TapPagerModem modem)
        {
            // Only these four fields are written. The Modem table's other fields keep their values
            // on an update and take their defaults on an insert.
            WriteRow("Modem", new[] { "DialingDelay", "RetryDelay", "RetryCount", "TimeOut" }, modem.DialingDelay, modem.RetryDelay, modem.RetryCount, modem.TimeOut);
        }

        public Printer GetPrinter()
        {
            return Read(rs => new Printer((bool)rs["Disabled"], (int?)rs["MonitoringProfile"], (string)rs["OutputFormat"]), "SELECT * FROM [Printer]").FirstOrDefault();
        }

        public void Write(Printer printer)
        {
            // Through WriteRow, so every Printer row takes these values.
            WriteRow("Printer", new[] { "Disabled", "MonitoringProfile", "OutputFormat" }, printer.Disabled, printer.MonitoringProfileKey, printer.OutputFormatName);
        }

        public IEnumerable<IOutputFormat> GetOutputFormats()
        {
            // The names are read first and that read closes the file. Each format then reopens it
            // for two reads, one for its fields and one for its custom values. There is no ORDER
            // BY, so formats come in the order SQLite returns.
            return Read(rs => (string)rs["Description"], "SELECT [Description] FROM [Output]").Select(ReadOutputFormat).ToList();
        }

        public IOutputFormat GetOutputFormat(string name)
        {
            // A null name gives null without any query. The format is built only after the count
            // finds the name.
            return name != null && Use(() => Database.ExecuteScalar("SELECT COUNT(*) FROM [Output] WHERE [Description] = @p0", name) is long count && count > 0)
                ? ReadOutputFormat(name)
                : null;
        }

        public OutputFormat Write(OutputFormat outputFormat)
        {
            Use(() =>
            {
                // Unlike the e-mail and pager writes, nothing is deleted first, so writing a name
                // that exists adds rows beside the old ones.
                Database.ExecuteNonQuery("INSERT INTO [Output] ([Description]) VALUES (@p0)", outputFormat.Name);
                // Order is the 1-based position in Fields, and ReadOutputFormat sorts by it.
                // Example: Fields [Date, Node] give (name, 1, Date's id) and (name, 2, Node's id).
                for (var i = 0; i < outputFormat.Fields.Count; i++)
                    Database.ExecuteNonQuery("INSERT INTO [OutputDetail] ([OutputFormat], [Order], [FieldID]) VALUES (@p0, @p1, @p2)", outputFormat.Name, i + 1, outputFormat.Fields[i].FieldType);
                foreach (var value in outputFormat.CustomValues.Values)
                    Database.ExecuteNonQuery("INSERT INTO [UserDefined] ([OutputFormat], [StatusClass], [Text]) VALUES (@p0, @p1, @p2)", outputFormat.Name, value.StatusClassKey, value.Value);
                // Use needs a result; the value is not used.
                return 0;
            });
            return outputFormat;
        }

        public void DeleteOutputFormat(IOutputFormat outputFormat)
        {
            Use(() =>
            {
                // Output is keyed by Description, and OutputDetail and UserDefined by the
                // OutputFormat field. Every row of the name goes from all three.
                foreach (var table in new[] { "Output", "OutputDetail", "UserDefined" })
                    Database.ExecuteNonQuery($"DELETE FROM [{table}] WHERE [{(table == "Output" ? "Description" : "OutputFormat")}] = @p0", outputFormat.Name);
                return 0;
            });
        }

        public IEnumerable<OutputFormatFieldName> GetOutputFormatFieldNames() =>
            Read(ReadFieldName, "SELECT * FROM [AvailableFields] ORDER BY [FieldID]");

        /// <summary>
        /// Null when no row has that FieldID.
        /// </summary>
        public OutputFormatFieldName GetOutputFormatFieldName(int fieldType) =>
            Read(ReadFieldName, "SELECT * FROM [AvailableFields] WHERE [FieldID] = @p0", fieldType).FirstOrDefault();

        public IEnumerable<SmokeControlLockOutDevice> GetSmokeControlLockOutDevices()
        {
            // LocalControl reads as false when null; ID, Network, Node, Device and
            // WorkstationLabel are read as stored.
            return Read(rs => new SmokeControlLockOutDevice((int)rs["ID"], (int)rs["Network"], (string)rs["Node"], (string)rs["Device"], (bool?)rs["LocalControl"] ?? false, (string)rs["WorkstationLabel"]),
                "SELECT * FROM [SmokeControlLockOut] ORDER BY [ID]");
        }

        public void Write(SmokeControlLockOutDevice device)
        {
            WriteById("SmokeControlLockOut", device.Id, new[] { "Network", "Node", "Device", "LocalControl", "WorkstationLabel" },
                device.Network, device.Node, device.Device, device.IsLocalControl, device.WorkstationLabel);
        }

        public void DeleteSmokeControlLockOutDevice(SmokeControlLockOutDevice device) => Execute("DELETE FROM [SmokeControlLockOut] WHERE [ID] = @p0", device.Id);

        public IEnumerable<SmokeControlKeyConfiguration> GetSmokeControlKeyConfiguration()
        {
            return Read(rs => new SmokeControlKeyConfiguration((int)rs["ID"], (int)rs["Network"], (string)rs["Node"], (string)rs["Module"]), $"SELECT * FROM [{KeyConfigurationTable}] ORDER BY [ID]");
        }

        public void WriteKeyConfiguration(SmokeControlKeyConfiguration keyConfiguration)
        {
            WriteById(KeyConfigurationTable, keyConfiguration.Id, new[] { "Network", "Node", "Module" }, keyConfiguration.Network, keyConfiguration.Node, keyConfiguration.Module);
        }

        public void DeleteSmokeControlKeyConfiguration(SmokeControlKeyConfiguration keyConfiguration) => Execute($"DELETE FROM [{KeyConfigurationTable}] WHERE [ID] = @p0", keyConfiguration.Id);

        private static FieldDefinition Time(string name) => new FieldDefinition(name, FieldTypeDefinition.DATETIME, false);

        /// <summary>
        /// A null ResNum reads as 0.
        /// </summary>
        private static OutputFormatFieldName ReadFieldName(IRecordset rs) => new OutputFormatFieldName((int)rs["FieldID"], (string)rs["FieldName"], (int?)rs["ResNum"] ?? 0);

        private OutputFormat ReadOutputFormat(string name)
        {
            var outputFormat = new OutputFormat { Name = name };
            // Fields come back sorted by the Order that Write stored, so their order round-trips.
            foreach (var field in Read(rs => new OutputFormatField(name, (int)rs["FieldID"]), "SELECT [FieldID] FROM [OutputDetail] WHERE [OutputFormat] = @p0 ORDER BY [Order]", name))
                outputFormat.Fields.Add(field);
            // Indexed by status class, so when two rows share a class the later row wins.
            foreach (var value in Read(rs => new OutputFormatCustomValue(name, (int)rs["StatusClass"], (string)rs["Text"]), "SELECT * FROM [UserDefined] WHERE [OutputFormat] = @p0", name))
                outputFormat.CustomValues[value.StatusClassKey] = value;
            return outputFormat;
        }

        /// <summary>Sets the fields of the table's one row, inserting it when the table is empty.</summary>
        private void WriteRow(string table, string[] fields, params object[] values)
        {
            // Example: fields [A, B] give "[A] = @p0, [B] = @p1", and values are bound in the same
            // order.
            var set = string.Join(", ", fields.Select((f, i) => $"[{f}] = @p{i}"));
            // The UPDATE has no WHERE, so it sets every row. Only when it changes none, which
            // happens when the table is empty, is one row inserted with the same values.
            Use(() => Database.ExecuteNonQuery($"UPDATE [{table}] SET {set}", values) > 0
                ? 0
                : Database.ExecuteNonQuery($"INSERT INTO [{table}] ({string.Join(", ", fields.Select(f => $"[{f}]"))}) VALUES ({string.Join(", ", fields.Select((f, i) => $"@p{i}"))})", values));
        }

        /// <summary>Replaces the row of the ID, or inserts a row with a new ID when the ID is 0.</summary>
        private void WriteById(string table, int id, string[] fields, params object[] values)
        {
            var names = fields.ToList();
            var parameters = values.ToList();
            // A non-zero ID goes at the front of both lists, which moves every value up one
            // parameter. Example: id 5 with Network and Node gives "([ID], [Network], [Node])
            // VALUES (@p0, @p1, @p2)". With 0, ID is left out of the insert.
            if (id != 0)
            {
                names.Insert(0, "ID");
                parameters.Insert(0, id);
            }
            Use(() =>
            {
                // A separate command, so its @p0 is the ID alone. With an ID of 0 it removes any
                // row whose ID is 0 before the insert.
                Database.ExecuteNonQuery($"DELETE FROM [{table}] WHERE [ID] = @p0", id);
                return Database.ExecuteNonQuery($"INSERT INTO [{table}] ({string.Join(", ", names.Select(f => $"[{f}]"))}) VALUES ({string.Join(", ", names.Select((f, i) => $"@p{i}"))})", parameters.ToArray());
            });
        }

        private void Execute(string sql, params object[] parameters) => Use(() => Database.ExecuteNonQuery(sql, parameters));

        /// <summary>
        /// ToList runs inside the using and inside Use, so every value is copied before the
        /// recordset and the file are closed. Because the recordset yields itself, read must build
        /// a new object from the current row.
        /// </summary>
        private List<T> Read<T>(Func<IRecordset, T> read, string sql, params object[] parameters)
        {
            return Use(() =>
            {
                using (var rs = Database.Query(sql, parameters))
                {
                    return rs.Select(read).ToList();
                }
            });
        }

        /// <summary>
        /// Every statement in one action shares one open connection. The finally block closes it,
        /// whether the action returns or throws.
        /// </summary>
        private T Use<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            finally
            {
                Database.Close();
            }
        }
    }

    /// <summary>A named value that the workstation keeps (layouts, the test monitoring profile ...).</summary>
    public sealed class WorkstationParameter
    {
        /// <summary>
        /// Key and Value are kept as given. Write(WorkstationParameter) stores them as ParamKey and
        /// ParamValue.
        /// </summary>
        public WorkstationParameter(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; }
    }
}
