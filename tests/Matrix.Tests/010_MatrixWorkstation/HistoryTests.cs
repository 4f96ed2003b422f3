using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation;
using Matrix.Workstation.History;
using Matrix.Workstation.History.Database;
using Matrix.Workstation.History.ViewModels;
using Xunit;
using static Matrix.Common.Db.HistoryDB;

namespace Matrix.Tests.Workstation
{
    // The history database (History.mdb as HistoryModule brings it up) and the history pane's logic below its WPF views.
    [Collection("MatrixApplication")]
    public sealed class HistoryTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "HistoryTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;

        // The installed template History.mdb; no live data yet.
        public HistoryTests()
        {
            MatrixApplication.RootPath = root;
            fs = new MatrixFileSystem();
            Directory.CreateDirectory(fs.Applications.Directory);
            HistoryDB.Create(fs.Applications.HistoryDbTemplateFile);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string Live => fs.LiveData.HistoryDbFile;

        private void Initialize() => new HistoryDatabaseInitializer(fs).Run();

        private static HistoryRecord Record(string time, string statusClass, string description, string node = "N1", string device = "D1", int network = 1)
        {
            var local = DateTime.Parse(time, System.Globalization.CultureInfo.InvariantCulture);
            return new HistoryRecord(local, local, local.ToUniversalTime(), "Alarm", statusClass, description, "", statusClass == "Trouble", "", "", network, "Site",
                node, "Panel", "NFS", device, "Alias", description, "Smoke", "Home");
        }

        private void Write(params HistoryRecord[] records)
        {
            using (var writer = new HistoryWriter(new HistoryDB(Live)))
            {
                writer.Initialize();
                foreach (var record in records)
                    writer.Write(record);
            }
        }

        private static int Count(string file)
        {
            using (var db = new HistoryDB(file))
                return db.GetRecordCount();
        }

        private static int Version(string file)
        {
            using (var db = new DaoDatabase(file))
                return Convert.ToInt32(db.ExecuteScalar("SELECT [Version] FROM [HistoryVersion]"));
        }

        private HistoryDataAccessor Accessor(IMatrixDataCache cache = null) => new HistoryDataAccessor(fs, cache ?? new MatrixDataCache(null, new MatrixData()));

        // The rows that the grid shows once its background load for the query is in.
        private static List<HistoryRecordViewModel> Rows(HistoryGridControlViewModel grid, SqlQueryCommand sql, params string[] expected)
        {
            grid.LoadSql(sql);
            for (int i = 0; i < 100 && !grid.HistoryRecords.Select(r => r.EventDescription).SequenceEqual(expected); i++)
                Thread.Sleep(50);
            Assert.Equal(expected, grid.HistoryRecords.Select(r => r.EventDescription));
            return grid.HistoryRecords.ToList();
        }

        // Six rows: the query and the report below each leave all but two out by one rule.
        private void WriteSample()
        {
            Write(Record("2024-03-10 08:00", "Fire", "Smoke, it's here"),
                Record("2024-03-10 09:00", "Trouble", "It's a trouble", device: "D2"),
                Record("2024-03-12 10:00", "Fire", "It's late"),
                Record("2024-03-11 07:00", "Fire", "Heat"),
                Record("2024-03-11 06:00", "Fire", "It's node 2", node: "N2"),
                Record("2024-03-11 05:00", "Fire", "IT'S CAPS", device: "D3"));
        }

        // HistoryModule's start on a fresh folder makes the live history from the template at version 3 (saved
        // queries, parameters); a later start keeps its records and backs nothing up.
        [Fact]
        public void AFreshFolderGetsTheHistoryAtVersion3AndALaterStartKeepsItsRecords()
        {
            Initialize();

            Assert.Equal(3, Version(Live));
            var accessor = Accessor();
            Assert.Equal(21, accessor.ColumnSettings.Count());
            var query = accessor.WriteQuery(new HistoryQuery("Fires", "SELECT * FROM [History]"));
            Assert.Equal("Fires", accessor.GetQuery(query.Id).Name);
            Write(Record("2024-03-10 08:00", "Fire", "Smoke"));

            Initialize();

            Assert.Equal(1, Count(Live));
            Assert.Single(Directory.GetFiles(fs.LiveData.Workstation.Directory));
        }

        // A V1 history (no HistoryVersion table) and a file that is not a database are each kept as a dated .HIS
        // backup, the second beside the first, and the live history starts again from the template.
        [Fact]
        public void AV1OrCorruptHistoryIsBackedUpAndReplacedByTheTemplate()
        {
            Initialize();
            Write(Record("2024-03-10 08:00", "Fire", "Smoke"));
            using (var db = new DaoDatabase(Live))
                db.ExecuteNonQuery("DROP TABLE [HistoryVersion]");
            var backup = fs.LiveData.Workstation.GetFilePath($"{DateTime.Now:yyyyMMdd}.HIS");

            Initialize();

            Assert.Equal(1, Count(backup));
            Assert.Equal(0, Count(Live));
            Assert.Equal(3, Version(Live));

            File.WriteAllText(Live, "not a database");
            Initialize();

            Assert.Equal("not a database", File.ReadAllText(fs.LiveData.Workstation.GetFilePath($"{DateTime.Now:yyyyMMdd} (1).HIS")));
            Assert.Equal(0, Count(Live));
        }

        // HistoryBackup's copy (BackupHistoryFile closes the pane through the WPF dispatcher first, so its steps run
        // here): the records go to the dated backup and the live history is emptied and compacted. Opening a backup
        // again takes HistoryDbValidator: a read-only backup is accepted and upgraded; another extension, or a file
        // with fewer than 20 column settings, is refused.
        [Fact]
        public void ABackupKeepsTheRecordsEmptiesTheHistoryAndOpensAgainOnlyWhenValid()
        {
            Initialize();
            Write(Record("2024-03-10 08:00", "Fire", "Smoke"), Record("2024-03-10 09:00", "Fire", "Heat"));

            var backup = HistoryBackup.GetBackupFilePath(fs);
            fs.CopyFile(Live, backup);
            using (var db = new HistoryDB(Live))
            {
                db.DeleteAllRecords();
                db.CompactAndRepair();
            }

            Assert.Equal(2, Count(backup));
            Assert.Equal(0, Count(Live));
            Assert.EndsWith($"{DateTime.Now:yyyyMMdd} (1).HIS", HistoryBackup.GetBackupFilePath(fs));

            var old = Path.Combine(root, "old.his");
            HistoryDB.Create(old);
            File.SetAttributes(old, FileAttributes.ReadOnly);
            Assert.True(HistoryDbValidator.Validate(old));
            Assert.False(File.GetAttributes(old).HasFlag(FileAttributes.ReadOnly));
            Assert.Empty(new HistoryDB(old).GetHistoryQueries());

            var text = Path.Combine(root, "backup.txt");
            File.Copy(backup, text);
            Assert.False(HistoryDbValidator.Validate(text));
            using (var db = new DaoDatabase(backup))
                db.ExecuteNonQuery("DELETE FROM [HistoryConfigTable] WHERE [ColumnID] IN ('Screen', 'PointType')");
            Assert.False(HistoryDbValidator.Validate(backup));
        }

        // A query written by SqlQueryCommand (equality, LIKE with an apostrophe, NOT BETWEEN dates, <>) is read
        // back by SqlQueryCommandParser and returns its rows through HistoryDataAccessor, in the page loader's order;
        // text the parser can't read gives no query.
        [Fact]
        public void AParsedQueryReturnsTheMatchingRowsInItsOrder()
        {
            Initialize();
            WriteSample();
            var sql = new SqlQueryCommand(HistoryTable.TableName);
            sql.Predicates.Add(new SqlEqualityPredicate(HistoryTable.StatusClass, SqlEqualityOperator.Equal, "Fire"));
            sql.Predicates.Add(new SqlEqualityPredicate(HistoryTable.EventDesc, SqlEqualityOperator.Contains, "it's"));
            sql.Predicates.Add(new SqlRangePredicate(HistoryTable.TimeLocal, new DateTime(2024, 3, 12), new DateTime(2024, 3, 12, 23, 59, 59), true));
            sql.Predicates.Add(new SqlEqualityPredicate(HistoryTable.NodeAddr, SqlEqualityOperator.Equal, "N2", true));

            var parsed = sql.ToString().ToSqlQueryCommand();

            Assert.Equal(sql.ToString(), parsed.ToString());
            var accessor = Accessor();
            Assert.Equal(2, accessor.GetHistoryRecordCount(parsed.GetWhereClause()));
            ListPage<HistoryRecord> Page() => new HistoryRecordPageLoader(accessor, parsed).LoadRange(new Range<int>(0, 99), new EmptyCancelled());
            Assert.Equal(new[] { "IT'S CAPS", "Smoke, it's here" }, Page().Items.Select(r => r.EventDescription));
            parsed.Orders.Add(new SqlSortOrder(HistoryTable.TimeLocal, true));
            Assert.Equal(new[] { "Smoke, it's here", "IT'S CAPS" }, Page().Items.Select(r => r.EventDescription));

            Assert.Null("SELECT * FROM [History] WHERE (StatusClass = 'Fire)".ToSqlQueryCommand());
            Assert.Null("SELECT * FROM [History] WHERE (NetNum = one)".ToSqlQueryCommand());
        }

        // The grid's column commands: filtering by a row's value (excluding it, or its whole day) gives the predicate
        // that the pane adds, and a sorted column orders the rows that LoadSql loads (Sort sets it so, then reloads).
        [Fact]
        public void TheGridFiltersByARowsValueAndSortsByItsColumn()
        {
            Initialize();
            WriteSample();
            var grid = new HistoryGridControlViewModel(Accessor(), null, null);
            grid.Load();
            var all = new SqlQueryCommand(HistoryTable.TableName);
            var row = Rows(grid, all, "IT'S CAPS", "It's node 2", "Heat", "It's late", "It's a trouble", "Smoke, it's here")[2];
            int Column(string field) => grid.Columns.IndexOf(grid.Columns.Skip(1).Single(c => ((IHistoryColumnViewModel)c).DbField == field));
            var filters = new List<SqlPredicate>();
            grid.FilterApplied += (s, p) => filters.Add(p);

            grid.FilterByExcludingSelectionCommand.Execute(new HistoryColumnFilterViewModel(row, Column(HistoryTable.StatusClass), null));
            grid.FilterBySelectionCommand.Execute(new HistoryColumnFilterViewModel(row, Column(HistoryTable.TimeLocal), HistoryColumnCustomTimeFilter.Day));

            Assert.Equal("StatusClass <> 'Fire'", filters[0].ToString());
            var day = new SqlQueryCommand(all);
            day.Predicates.Add(filters[1]);
            foreach (var column in grid.Columns)
                column.SortDirection = null;
            grid.Columns[Column(HistoryTable.EventDesc)].SortDirection = ListSortDirection.Ascending;
            Rows(grid, day, "Heat", "IT'S CAPS", "It's node 2");
        }

        // Device history: the row's command filters the pane to its device, and the record viewer's statistics count
        // that device's records and give the latest; a device with none has no latest.
        [Fact]
        public void DeviceHistoryFiltersToTheRowsDeviceAndCountsItsRecords()
        {
            Initialize();
            WriteSample();
            var accessor = Accessor();
            var grid = new HistoryGridControlViewModel(accessor, null, null);
            grid.Load();
            var sql = new SqlQueryCommand(HistoryTable.TableName);
            var row = Rows(grid, sql, "IT'S CAPS", "It's node 2", "Heat", "It's late", "It's a trouble", "Smoke, it's here")[2];
            DeviceAddress device = null;
            grid.DeviceFilterApplied += (s, d) => device = d;

            grid.DeviceHistoryCommand.Execute(new HistoryColumnFilterViewModel(row, 1, null));

            Assert.True(sql.AddDeviceFilter(device.Network, device.Node, device.Device));
            Assert.False(sql.AddDeviceFilter(device.Network, device.Node, device.Device));
            Rows(grid, sql, "Heat", "It's late", "Smoke, it's here");
            var history = accessor.GetDeviceHistory(row, HistoryTable.TimeLocal);
            Assert.Equal(3, history.EventCount);
            Assert.Equal(new DateTime(2024, 3, 12, 10, 0, 0), history.MostRecentEvent);
            using (var db = new HistoryDB(Live))
                Assert.Null(db.GetDeviceHistory(1, "N9", "D9", HistoryTable.TimeLocal).MostRecentEvent);
        }

        private sealed class Progress : IProgressReporter
        {
            public void SetProgress(int percent)
            {
            }

            public void SetStatus(string status)
            {
            }
        }

        // The CSV file (HistoryCsvGenerator runs it in a WPF progress window): a header of the columns' names, then the
        // filtered rows; no row gives an empty file, and a cancelled export stops before the rows.
        [Fact]
        public void TheCsvFileHoldsTheColumnNamesAndTheFilteredRows()
        {
            Initialize();
            WriteSample();
            var accessor = Accessor();
            var file = Path.Combine(root, "history.csv");
            void Generate(string where, CancellationToken token)
            {
                using (var db = new AdoDatabase(Live, null))
                {
                    db.Open();
                    new QueryCsvGenerator().Generate(new QueryCsvGeneratorConfiguration(db, HistoryTable.TableName, where, file, id => accessor.GetColumn(id).Name), new Progress(), token);
                }
            }

            Generate("StatusClass = 'Trouble' OR NodeAddr = 'N2'", CancellationToken.None);

            var lines = File.ReadAllLines(file);
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("Sequence,Time,Receive Time,UTC Time,Event,Status Class,Card Info,Event Description,Ack,", lines[0]);
            Assert.Contains(",Trouble,,It's a trouble,True,", lines[1]);
            Assert.Contains(",Fire,,It's node 2,False,", lines[2]);

            Generate("StatusClass = 'None'", CancellationToken.None);
            Assert.Empty(File.ReadAllText(file));
            Generate(null, new CancellationToken(true));
            Assert.Single(File.ReadAllLines(file));
        }

        // The report over the system's model: in the time window, the chosen status classes count toward devices (and
        // so nodes, networks and the screens that show them), every class toward its own total; unknown devices are
        // skipped.
        [Fact]
        public void TheReportCountsTheWindowsEventsByDeviceScreenAndStatusClass()
        {
            Initialize();
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            Directory.CreateDirectory(fs.LiveSystem.Directory);
            MatrixDb.Create(fs.LiveSystem.MatrixDbFile);
            var cache = new MatrixDataCache(new MstStatDB(fs.Applications.MstStatDbFile), new MatrixData());
            using (var db = new DaoDatabase(fs.LiveSystem.MatrixDbFile))
            {
                foreach (var (number, name) in new[] { (1, "Fire"), (2, "Trouble") })
                    db.ExecuteNonQuery("INSERT INTO [StatusClass] ([StatusClass], [Description], [NumDescription], [IconColor], [WaveFile], [HasSound], [Visible]) VALUES (@p0, @p1, 0, 0, '', 0, 1)", number, name);
            }
            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
            {
                var node = new DbNode();
                db.NewNode(ref node, 1, "N1", "Panel", 0);
                foreach (var address in new[] { "D1", "D2", "D3" })
                {
                    var device = new DbDevice();
                    db.NewDevice(ref device, 1, "N1", address, "Detector " + address, 0, 0, "");
                }
                var screen = new DbScreen();
                db.NewScreen(ref screen, DbScreen.HomeScreenId, 0, "Floor 1", "", "");
                var icon = new DbIcon();
                db.NewIcon(ref icon, "", "D3", 0, 0, 0, 0, 0, 0);
                var deviceIcon = new DbDeviceIcon();
                db.NewDeviceIcon(ref deviceIcon, icon.IconKey, 1, "N1", "D3");
                var iconScreen = new DbIconScreen();
                db.NewIconScreen(ref iconScreen, icon.IconKey, screen.ScreenKey, 10, 10, 5, 5);
                cache.Load(db);
            }
            WriteSample();
            var configuration = new HistoryReportConfiguration(HistoryTable.TimeLocal, new DateTime(2024, 3, 10), new DateTime(2024, 3, 11, 23, 59, 59), new[] { "Fire" });

            HistoryReport report;
            using (var db = new AdoDatabase(Live, null))
                report = new HistoryReportGenerator(Accessor(cache), db).GetReport(configuration, CancellationToken.None);

            var devices = report.NetworkEventStatistics.Single().Nodes.Single().Devices.ToDictionary(d => d.Address);
            Assert.Equal(new[] { 2, 0, 1 }, new[] { "D1", "D2", "D3" }.Select(a => devices[a].EventCount));
            Assert.Equal(new DateTime(2024, 3, 11, 7, 0, 0), devices["D1"].MostRecentEvent);
            Assert.Equal(3, report.NetworkEventStatistics.Single().EventCount);
            Assert.Equal(1, report.ScreenEventStatistics.Screens.Single().EventCount);
            Assert.Equal(new[] { 4, 1 }, report.StatusClassStatistics.Select(s => s.EventCount));
            Assert.Equal("D1", report.ActiveDeviceStatistics.First().Address);
        }
    }
}
