/*
 * Tests the Matrix.Common.Db wrappers against Access .mdb files in a temporary directory. xUnit
 * builds a new instance for each test, so each test gets its own directory, which Dispose removes.
 * Files are created and written through DaoDatabase, DaoDatabaseBulkOperation or MatrixDb and read
 * back through AdoDatabase with a null password argument, so most tests also check that both
 * access paths see the same data. The tests cover field access by name, case, ordinal and table
 * prefix, cursor movement and enumeration, schema changes through DaoDatabaseDefinition, bulk
 * edits, and MatrixDb's schema creation and record helpers.
 */
using System;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Xunit;

namespace Matrix.Tests.Common.Db
{
    public sealed class DatabaseTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so directory names never clash.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), "DbTests-" + Guid.NewGuid().ToString("N"));

        public DatabaseTests()
        {
            Directory.CreateDirectory(directory);
        }

        public void Dispose() => Directory.Delete(directory, true);

        /// <summary>
        /// Always uses test.mdb in this test's directory. It runs the given SQL, which callers pass
        /// as several statements joined by semicolons, and disposes the database before returning,
        /// so the file is closed when the test opens it again.
        /// </summary>
        private string NewDatabase(string sql)
        {
            var path = Path.Combine(directory, "test.mdb");
            using (var database = new DaoDatabase(path, "pw", false, true))
            {
                database.Execute(sql);
            }
            return path;
        }

        [Fact]
        public void RecordsetWritesFieldsByNameAndReadsThemAsJetTypes()
        {
            // Width is left out of the first record and set through a second recordset, which
            // exercises both adding a row and changing one.
            var path = NewDatabase("CREATE TABLE [Floor] ([Id] LONG, [Level] SHORT, [Label] TEXT(50), [Lit] YESNO, [Width] DOUBLE)");
            using (var database = new DaoDatabase(path, "pw"))
            {
                using (var rs = database.GetRecordset("SELECT * FROM [Floor]"))
                {
                    // No explicit save follows; the test expects the new row to be stored when the
                    // recordset is disposed.
                    rs.BeginNewRecord();
                    rs["Id"] = 7;
                    // Lower-case "level" against the column Level: the read-back of 2 below shows
                    // that name lookup ignores case.
                    rs["level"] = (short)2;
                    rs["Label"] = "Ground";
                    rs["Lit"] = true;
                }
                // The format argument fills {0}, so the query selects the row with Id 7. Assigning
                // to a field edits that row, and this edit is also kept on disposal.
                using (var rs = database.GetRecordset("SELECT * FROM [Floor] WHERE [Id] = {0}", 7))
                {
                    rs["Width"] = 12.5;
                }
            }
            using (var database = new AdoDatabase(path, null))
            using (var rs = database.GetRecordset("SELECT * FROM [Floor]"))
            {
                // Expected CLR types: LONG reads as int, SHORT as short, TEXT as string, YESNO as
                // bool and DOUBLE as double.
                Assert.Equal(7, (int)rs["ID"]);
                Assert.Equal((short)2, (short)rs["Level"]);
                Assert.Equal("Ground", (string)rs["Label"]);
                Assert.True((bool)rs["Lit"]);
                Assert.Equal(12.5, (double)rs["Width"]);
                // An unknown column gives back the supplied default instead of throwing.
                Assert.Null(rs.FindValueOrDefault("Missing", null));
            }
        }

        [Fact]
        public void RecordsetMovesToEofAndEnumeratesFromTheCurrentRow()
        {
            var path = NewDatabase("CREATE TABLE [T] ([N] LONG); INSERT INTO [T] VALUES (1), (2), (3)");
            using (var database = new AdoDatabase(path, null))
            {
                using (var rs = database.GetRecordset("SELECT * FROM [T] ORDER BY [N]"))
                {
                    // Enumeration starts from the current row, so after one MoveNext it yields 2
                    // and 3, not 1, 2, 3, and it leaves the cursor at EOF.
                    rs.MoveNext();
                    Assert.Equal(new[] { 2, 3 }, rs.Select(r => (int)r["N"]).ToArray());
                    Assert.True(rs.IsEof);
                }
                // Returns the single value of the COUNT(*) query, here 3.
                Assert.Equal(3, database.GetRecordCount("SELECT COUNT(*) FROM [T]"));
                using (var rs = database.GetRecordset("SELECT TOP 1 * FROM [T] ORDER BY [N] DESC"))
                {
                    // Access by ordinal; TOP 1 with a descending order leaves only the row with 3,
                    // so one MoveNext reaches EOF.
                    Assert.Equal(3, (int)rs[0]);
                    rs.MoveNext();
                    Assert.True(rs.IsEof);
                }
            }
        }

        [Fact]
        public void JoinFieldsAreFoundByTableAndName()
        {
            var path = NewDatabase("CREATE TABLE [A] ([Key] LONG, [Name] TEXT); CREATE TABLE [B] ([Key] LONG, [Name] TEXT); INSERT INTO [A] VALUES (1, 'a'); INSERT INTO [B] VALUES (1, 'b')");
            using (var database = new AdoDatabase(path, null))
            using (var rs = database.GetRecordset("SELECT * FROM [A] INNER JOIN [B] ON [A].[Key] = [B].[Key]"))
            {
                // Both tables have a Name column, so the table prefix picks which one is read.
                Assert.Equal("a", rs["A.Name"]);
                Assert.Equal("b", rs["B.Name"]);
            }
        }

        [Fact]
        public void DefinitionUpgradesASchema()
        {
            var path = NewDatabase("CREATE TABLE [Email] ([Old] TEXT)");
            using (var database = new DaoDatabase(path, "pw"))
            {
                var definition = new DaoDatabaseDefinition(database);
                var table = new TableDefinition("SmokeControlLockOut");
                table.Fields.Add(new FieldDefinition("ID", FieldTypeDefinition.AUTOINCREMENT, true));
                table.Fields.Add(new FieldDefinition("Node", FieldTypeDefinition.TEXT, false));
                definition.AddTable(table);
                // The column is required with a default of 25, so the DEFAULT VALUES insert below
                // stores 25. Once Old is dropped, Port is the table's only column.
                definition.AddField("Email", new FieldDefinition("Port", FieldTypeDefinition.LONGINTEGER, false) { DefaultValue = 25, IsRequired = true });
                definition.DropField("Email", "Old");
                database.Execute("INSERT INTO [Email] DEFAULT VALUES");
                // This only succeeds if AddTable created the table in the file, not just in the
                // definition.
                database.Execute("DELETE * FROM [SmokeControlLockOut]");

                // The lower-case name still matches SmokeControlLockOut.
                Assert.True(definition.HasTable("smokecontrollockout"));
                Assert.False(definition.HasField("Email", "Old"));
                using (var rs = database.GetRecordset("SELECT * FROM [Email]"))
                {
                    Assert.Equal(25, (int)rs["Port"]);
                }
            }
        }

        [Fact]
        public void BulkOperationEditsTheRowsItMarks()
        {
            var path = NewDatabase("CREATE TABLE [IconScreen] ([IconKey] LONG, [IconLeft] DOUBLE); INSERT INTO [IconScreen] VALUES (1, 0), (2, 0)");
            using (var operation = new DaoDatabaseBulkOperation(path, "pw"))
            {
                operation.BeginUpdate("IconScreen");
                // Every row is visited. MoveNext runs on each pass whether or not the row was
                // edited; without it the loop never reaches the end.
                while (!operation.IsEndOfFile)
                {
                    if ((int)operation.GetValue("IconKey") == 2)
                    {
                        // Only the row with key 2 is edited, between BeginEditRecord and
                        // EndRecord. EndUpdate runs after the loop, once all rows are visited.
                        operation.BeginEditRecord();
                        operation.SetValue("IconLeft", 0.5);
                        operation.EndRecord();
                    }
                    operation.MoveNext();
                }
                operation.EndUpdate();
            }
            using (var database = new AdoDatabase(path, null))
            using (var rs = database.GetRecordset("SELECT * FROM [IconScreen] ORDER BY [IconKey]"))
            {
                // Row 1 keeps its 0, and only row 2 shows the edit.
                Assert.Equal(new[] { 0.0, 0.5 }, rs.Select(r => (double)r["IconLeft"]).ToArray());
            }
        }

        [Fact]
        public void MatrixDbCreatesTheSchemaAndKeepsTheRecords()
        {
            var path = Path.Combine(directory, "Matrix.mdb");
            MatrixDb.Create(path);
            // A second Create on an existing file must not throw, and the home screen read below
            // must exist afterwards.
            MatrixDb.Create(path);
            using (var db = new MatrixDb(path))
            {
                var home = default(DbScreen);
                Assert.True(db.GetScreen(ref home, DbScreen.HomeScreenId));
                var floor = default(DbScreen);
                // The image name contains an apostrophe, and the read-back below expects it
                // unchanged.
                db.NewScreen(ref floor, home.ScreenKey, 0, "Floor 1", "floor's.png", string.Empty);

                var network = default(DbNetwork);
                db.NewNetwork(ref network, "North", 17);
                var node = default(DbNode);
                db.NewNode(ref node, network.NetworkNum, "N001", "N001", 0);
                var device = default(DbDevice);
                // The device is tied to the network number and node name made above, and NewDevice
                // reports success with true.
                Assert.True(db.NewDevice(ref device, network.NetworkNum, "N001", "L1D1", "Lobby", 3, -2, "Lobby"));

                var icon = default(DbIcon);
                db.NewIcon(ref icon, "smoke.ico", string.Empty, 0, 0, 0, 0, 0, 0);
                var deviceIcon = default(DbDeviceIcon);
                // Links the icon to the device by network number, node and device name.
                Assert.True(db.NewDeviceIcon(ref deviceIcon, icon.IconKey, network.NetworkNum, "N001", "L1D1"));
                var iconScreen = default(DbIconScreen);
                db.NewIconScreen(ref iconScreen, icon.IconKey, floor.ScreenKey, 10, 20, 30, 40);

                var chemical = default(DbChemical);
                db.NewChemical(ref chemical, "Acid", 3, 0, 1, "acid.pdf", string.Empty, false, false, false, true, false, false, false, true, false, false);

                var readBack = default(DbDevice);
                Assert.True(db.GetDevice(ref readBack, network.NetworkNum, "N001", "L1D1"));
                Assert.Equal(device.DeviceKey, readBack.DeviceKey);
                var readScreen = default(DbScreen);
                Assert.True(db.GetScreen(ref readScreen, floor.ScreenKey));
                Assert.Equal("floor's.png", readScreen.BackgroundImage);
                // Exactly one chemical was added, and Single fails if the list holds any other
                // count.
                Assert.True(db.GetChemicalList().Single().IsAcid);
                // A node name that was never added gives false.
                Assert.False(db.GetNode(ref node, network.NetworkNum, "N002"));
            }
            // Opened after MatrixDb is disposed, to read the raw IconScreen row through the other
            // access path.
            using (var database = new AdoDatabase(path, null))
            using (var rs = database.GetRecordset("SELECT * FROM [IconScreen]"))
            {
                // NewIconScreen was given 10, 20, 30, 40; the last argument lands in IconLeft and
                // the first in IconHeight.
                Assert.Equal(40.0, (double)rs["IconLeft"]);
                Assert.Equal(10.0, (double)rs["IconHeight"]);
            }
        }
    }
}
