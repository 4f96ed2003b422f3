/*
 * Tests for the database editor's view model over a configuration database with two networks and a
 * catalog kept in its own file under root. The catalog is filled with the two network types and
 * held open for the tests, then disposed before the tree is deleted. Each test loads the editor,
 * changes rows through its collections and commands, closes it with UnloadCommand, then reopens
 * the database to check what the close stored.
 */
using System;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.ConfigurationTool;
using Matrix.ConfigurationTool.DatabaseEditor;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // The database editor's view model, made as MenuCommandsViewModel makes it, over a system with networks
    // NetA (type 14) and NetB (type 20); the grid (WPF) is replaced by the selection it hands in.
    [Collection("MatrixApplication")]
    public sealed class DatabaseEditorTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "DatabaseEditorTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly MstStatDB mst;

        public DatabaseEditorTests()
        {
            MatrixApplication.RootPath = root;
            fs = new MatrixFileSystem();
            fs.ConfigurationSystem.CreateSubDirectories();
            MatrixDb.Create(fs.ConfigurationSystem.MatrixDbFile);
            var mstPath = Path.Combine(root, "MstStat.mdb");
            MstStatDB.Create(mstPath);
            using (var db = new DaoDatabase(mstPath))
                db.Execute("INSERT INTO [AppType] ([Id], [Name], [ShortName], [AppClass]) VALUES (14, 'NFN', 'NFN', 2), (20, 'Other', 'Other', 2)");
            // Held open for the life of the test and disposed in Dispose before the tree is
            // deleted.
            mst = new MstStatDB(mstPath);
            using (var db = new MatrixDb(fs.ConfigurationSystem.MatrixDbFile))
            {
                var net = new DbNetwork();
                // One DbNetwork object is passed to both calls.
                db.NewNetwork(ref net, "NetA", 14);
                db.NewNetwork(ref net, "NetB", 20);
            }
        }

        public void Dispose()
        {
            mst.Dispose();
            Directory.Delete(root, true);
        }

        // Copy NetA's row over NetB's and undo the paste (one step for the row), edit NetA's description, close: the edit is saved.
        [Fact]
        public void ACopiedRowIsUndoneInOneStepAndAnEditedFieldIsSavedOnClose()
        {
            var vm = new DatabaseEditorViewModel(fs, mst, new SystemFileLocator(fs), null);
            vm.LoadCommand.Execute(null);
            var grid = vm.ItemCollection;
            var rows = grid.Items.Cast<NetworkViewModel>().ToList();
            var columns = grid.ItemProperties.ToList();
            // Builds a selection covering every column of one row, taking each cell's value from
            // the row and flagging the first column.
            DataContextSelection[] Row(int row) =>
                columns.Select((c, i) => new DataContextSelection(rows[row].GetValue(c.PropertyPath), c, i, row, i == 0)).ToArray();

            vm.Selection = Row(0);
            vm.CopyCommand.Execute(null);
            vm.Selection = Row(1);
            vm.PasteCommand.Execute(null);
            // The paste gave NetB both NetA's description and its type.
            Assert.Equal(("NetA", 14), (rows[1].Description.Value, rows[1].Type.Value.Id));
            grid.UndoCommand.Execute(null);
            // One undo restores both fields and leaves nothing more to undo, so the paste was a
            // single step.
            Assert.Equal(("NetB", 20, false), (rows[1].Description.Value, rows[1].Type.Value.Id, grid.UndoCommand.CanExecute(null)));
            rows[0].Description.Value = "Main";
            vm.UnloadCommand.Execute(null);

            using (var db = new MatrixDb(fs.ConfigurationSystem.MatrixDbFile))
                Assert.Equal(new[] { "Site/0", "Main/14", "NetB/20" }, db.GetNetworkList().Select(n => n.Description + "/" + n.NetworkType));
        }

        // Gateways on the site network, which the grid's network list leaves out, are listed, and an edited address is saved
        // with the network kept.
        [Fact]
        public void GatewaysOnTheSiteNetworkAreListedAndSaved()
        {
            using (var db = new MatrixDb(fs.ConfigurationSystem.MatrixDbFile))
            {
                var gateway = new DbGateway();
                // Both gateways go on network key 1.
                db.NewGateway(ref gateway, 1, "10.0.0.1");
                db.NewGateway(ref gateway, 1, "10.0.0.2");
            }
            var vm = new DatabaseEditorViewModel(fs, mst, new SystemFileLocator(fs), null);
            vm.LoadCommand.Execute(null);

            // The editor is switched from the networks to the gateways collection.
            vm.ItemCollection = vm.ItemCollections.OfType<GatewaysViewModel>().Single();
            var rows = vm.ItemCollection.Items.Cast<GatewayViewModel>().ToList();
            Assert.Equal(2, rows.Count);
            rows[0].IpAddress.Value = "10.0.0.9";
            vm.UnloadCommand.Execute(null);

            using (var db = new DaoDatabase(fs.ConfigurationSystem.MatrixDbFile))
            using (var stored = db.GetRecordset("SELECT [NetworkKey], [IPAddress] FROM [BaseGateway] ORDER BY [GatewayKey]"))
                Assert.Equal(new[] { "1/10.0.0.9", "1/10.0.0.2" }, stored.Select(r => r["NetworkKey"] + "/" + r["IPAddress"]));
        }
    }
}
