/*
 * Runs each record database class of the Configuration Tool's windows against a new Matrix.mdb and
 * MstStat.mdb in a folder of its own, writing through the class and reading back through it or
 * through MatrixDb. Tables that have no New* call are filled by plain SQL through Sql. Dispose
 * closes both databases before deleting the folder.
 */
using System;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.ConfigurationTool;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // The record databases of the Configuration Tool's windows, over a new Matrix.mdb and catalog (MstStat.mdb).
    public sealed class RecordDatabaseTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives the Guid as 32 hex digits with no hyphens.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), "RecordDatabaseTests-" + Guid.NewGuid().ToString("N"));
        private readonly MatrixDb db;
        private readonly MstStatDB mstStat;

        public RecordDatabaseTests()
        {
            Directory.CreateDirectory(directory);
            // Both files are created empty before they are opened.
            MatrixDb.Create(Path.Combine(directory, "Matrix.mdb"));
            MstStatDB.Create(Path.Combine(directory, "MstStat.mdb"));
            db = new MatrixDb(Path.Combine(directory, "Matrix.mdb"));
            mstStat = new MstStatDB(Path.Combine(directory, "MstStat.mdb"));
        }

        public void Dispose()
        {
            db.Dispose();
            mstStat.Dispose();
            Directory.Delete(directory, true);
        }

        // Rows of the tables that have no New* call (the catalog, StatusClass).
        private void Sql(string file, string sql, params object[] values)
        {
            // Each statement opens its own connection, disposed when the statement ends; values
            // bind in order to @p0, @p1.
            using (var database = new DaoDatabase(Path.Combine(directory, file)))
                database.ExecuteNonQuery(sql, values);
        }

        [Fact]
        public void AChemicalIsAddedUpdatedInEveryFieldAndDeleted()
        {
            var chemicals = new ChemicalDatabase(db);
            // Add returns the new chemical's key, which Update and Delete take.
            var water = chemicals.Add("Water", 0, 0, 0, "", "", false, false, false, false, false, false, false, false, false, false);
            var acid = chemicals.Add("Acid", 1, 1, 1, "", "", false, false, false, false, false, false, false, false, false, false);

            chemicals.Update(acid, "Sulphuric acid", 3, 0, 2, "acid.pdf", "W", true, true, true, true, true, true, true, true, true, true);
            chemicals.Delete(water);
            // A second delete of the same key must not throw.
            chemicals.Delete(water);

            var chemical = Assert.Single(chemicals.GetChemicals());
            // Update writes every field: the scalars are compared here and the ten flags below.
            Assert.Equal((acid, "Sulphuric acid", 3, 0, 2, "acid.pdf", "W"),
                (chemical.ChemicalKey, chemical.Name, chemical.HealthHazard, chemical.Flammability, chemical.Reactivity, chemical.File, chemical.CustomSpecialHazard));
            Assert.True(chemical.AvoidWater && chemical.IsOxidizer && chemical.IsSimpleAsphyxiant && chemical.IsCorrosive && chemical.IsPoisonous
                && chemical.IsCryogenic && chemical.IsRadioactive && chemical.IsAcid && chemical.IsAlkaline && chemical.IsCombustionToxic);
        }

        [Fact]
        public void ASignIsFoundByItsAddressAmongTheSignAppliancesOnly()
        {
            Sql("MstStat.mdb", "INSERT INTO [AppType] ([Id], [Name]) VALUES (12, 'Sign')");
            var other = new DbOutputAppliance();
            // A Strobe appliance of type 7 shares the sign's address, so lookups by address must
            // keep to type 12.
            db.NewOutputAppliance(ref other, "Strobe", "10.0.0.5", 7);
            var signs = new SignDatabase(db, mstStat);

            signs.Add("Lobby", "10.0.0.5");
            signs.Update("Foyer", "10.0.0.5");
            // An address with no sign changes nothing and adds no row.
            signs.Update("Ghost", "10.0.0.9");

            Assert.Equal(new[] { ("Foyer", 12) }, signs.GetSigns().Select(s => (s.Description, s.AType)));
            signs.Delete("10.0.0.5");
            Assert.Empty(signs.GetSigns());
            // Deleting by address removed only the sign; the Strobe at the same address remains.
            Assert.Equal("Strobe", Assert.Single(db.GetOutputApplianceList()).Description);
        }

        [Fact]
        public void AControlProfileOffersTheNodesOfThePanelNetworksHoldsEachOnceAndDeletesThemWithIt()
        {
            Sql("MstStat.mdb", "INSERT INTO [NodeType] ([Id], [Name], [AppName]) VALUES (5, 'NFS2-3030', '')");
            var network = new DbNetwork();
            // North is offered below, but the network of W1 (network 1) is not.
            db.NewNetwork(ref network, "North", 14);
            var node = new DbNode();
            db.NewNode(ref node, 1, "W1", "Workstation", 5);
            db.NewNode(ref node, network.NetworkNum, "N1", "Panel", 5);
            // A node of Undefined type is left out of the offered nodes.
            db.NewNode(ref node, network.NetworkNum, "N2", "Unknown", NodeType.Undefined);
            var profiles = new ControlProfileDatabase(db, mstStat);

            var offered = Assert.Single(profiles.GetNetworksAndNodes());
            Assert.Equal((network.NetworkNum, "North"), (offered.NetworkNum, offered.Description));
            var panel = Assert.Single(offered.Nodes);
            Assert.Equal(("N1", "Panel", "NFS2-3030"), (panel.NodeAddress, panel.Description, panel.NodeType));

            var id = profiles.Add("Operators");
            profiles.AddNode(id, network.NetworkNum, "N1");
            // Adding the same node again adds no second row.
            profiles.AddNode(id, network.NetworkNum, "N1");
            profiles.Update(id, "Engineers");
            Assert.Single(db.GetControlProfileNodeList(id).ToList());
            Assert.Equal("Engineers", Assert.Single(profiles.GetControlProfiles()).Description);

            profiles.Delete(id);
            Assert.Empty(profiles.GetControlProfiles());
            // Deleting the profile also removed its node.
            Assert.False(profiles.HasControlProfileNode(id, network.NetworkNum, "N1"));
        }

        [Fact]
        public void AStatusClassKeepsASoundOnlyIfItHasOneAndTheFixedClassesStayVisible()
        {
            // @p0 is the class number and @p1 is HasSound.
            const string row = "INSERT INTO [StatusClass] ([StatusClass], [Description], [NumDescription], [IconColor], [WaveFile], [HasSound], [Visible]) VALUES (@p0, '', 0, 0, '', @p1, 1)";
            Sql("Matrix.mdb", row, 6, false);
            Sql("Matrix.mdb", row, 3, true);
            var statusClasses = new StatusClassDatabase(db, mstStat);

            // Class 6 has no sound, so its file is dropped to "" and it stays visible though false
            // is asked. Class 3 has a sound, so it keeps bell.wav and is hidden.
            statusClasses.Update(6, 255, "bell.wav", false);
            statusClasses.Update(3, 128, "bell.wav", false);

            Assert.Equal(new[] { (3, 128, "bell.wav", false), (6, 255, "", true) },
                statusClasses.GetStatusClasses().Select(s => (s.StatusClassNum, s.Color, s.SoundFile, s.IsVisible)));
        }

        [Fact]
        public void ADeviceTypeIconIsStoredOnlyWhenItDiffersFromTheCatalogIconAndIsWrittenOnTheIconsOfThatType()
        {
            const string type = "INSERT INTO [DeviceType] ([Id], [Description], [NumDescription], [Icon], [CategoryKey]) VALUES (@p0, @p1, 0, @p2, 2)";
            Sql("MstStat.mdb", type, 1, "Smoke", "smoke");
            Sql("MstStat.mdb", type, 2, "Heat", "heat");
            Sql("MstStat.mdb", type, 3, "Pull", "pull");
            var node = new DbNode();
            db.NewNode(ref node, 1, "N1", "Panel", 5);
            var device = new DbDevice();
            var icon = new DbIcon();
            var deviceIcon = new DbDeviceIcon();
            // Two devices, of types 1 and 2 on N1, each get their own "old.png" icon through a
            // device icon row. Pull has no device and is not listed below.
            foreach (var (point, deviceType) in new[] { ("1", 1), ("2", 2) })
            {
                db.NewDevice(ref device, 1, "N1", point, "", deviceType, -1, "");
                db.NewIcon(ref icon, "old.png", "", 0, 0, 0, 0, 0, 0);
                db.NewDeviceIcon(ref deviceIcon, icon.IconKey, 1, "N1", point);
            }
            var icons = new DeviceTypeIconDatabase(db, mstStat);

            icons.Update(1, "custom.png");
            icons.Update(2, "custom.png");
            // Setting heat.png removes type 2's stored default: only type 1 stays in the default
            // list, while the listing shows heat.png.
            icons.Update(2, "heat.png");
            // Rewrites only the icons of type 1's devices, so the icon list holds custom.png for
            // point 1 and old.png for point 2.
            icons.UpdateIcons(1, "custom.png");

            Assert.Equal(new[] { (1, "Smoke", "custom.png"), (2, "Heat", "heat.png") },
                icons.GetDeviceTypeIcons().Select(i => (i.DeviceType, i.DeviceTypeName, i.IconPath)));
            Assert.Equal(new[] { 1 }, db.GetDefaultDeviceIconList().Select(i => i.DeviceTypeKey));
            Assert.Equal(new[] { "custom.png", "old.png" }, db.GetIconList().Select(i => i.IconPath));
        }
    }
}
