/*
 * Tests DeviceMigrator and the panel address translators. The migration test creates an AFP-400
 * node and an NFN node and moves node N001's devices to N002 with the AFP-400 translator. It then
 * checks that devices whose address translates are moved, while the rest stay behind and are
 * returned. The theory runs each translator type on sample addresses, where an empty result marks
 * a rejected address.
 */
using System;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.ConfigurationTool;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // DeviceMigrator reads and moves the devices through Application.Current, which is null here: under
    // Mono the PresentationFramework stand-in (stubs/PresentationFramework) is copied beside the tests.
    public sealed class NodeMigrationTests : IDisposable
    {
        /// <summary>
        /// Unique for each test instance, because the migration test writes a real database file
        /// here.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), "NodeMigrationTests-" + Guid.NewGuid());

        public NodeMigrationTests()
        {
            Directory.CreateDirectory(directory);
        }

        public void Dispose()
        {
            Directory.Delete(directory, true);
        }

        [Fact]
        public void DevicesWhoseAddressTranslatesMoveToTheNewNodeAndTheOthersAreReturned()
        {
            var path = Path.Combine(directory, "Matrix.mdb");
            MatrixDb.Create(path);
            using (var db = new MatrixDb(path))
            {
                var node = new DbNode();
                // The same node variable is reused for both nodes, since only the stored records
                // matter afterwards.
                db.NewNode(ref node, 1, "N001", "AFP-400", 0);
                db.NewNode(ref node, 2, "N002", "NFN", 0);
                var device = new DbDevice();
                // M1005 is later found on N002 as L01M005, while X1005 has no translation and has
                // to stay on N001.
                db.NewDevice(ref device, 1, "N001", "M1005", "Lobby", 0, 0, string.Empty);
                db.NewDevice(ref device, 1, "N001", "X1005", "Hall", 0, 0, string.Empty);

                // Migrate takes the source network and node, then the target network and node, and
                // returns the devices it could not move.
                var unmigrated = new DeviceMigrator(db, new ProgressDialog(), new Afp400ToNfnTranslator()).Migrate(1, "N001", 2, "N002");

                Assert.Equal("X1005", Assert.Single(unmigrated).Address);
                Assert.Equal(new[] { "X1005" }, db.GetDeviceListByLocation(1, "N001").Select(d => d.Address));
                var moved = new DbDevice();
                // GetDevice returns true once it finds a device at the translated address, and the
                // moved device keeps its description.
                Assert.True(db.GetDevice(ref moved, 2, "N002", "L01M005"));
                Assert.Equal("Lobby", moved.Description);
            }
        }

        /// <summary>
        /// Each row gives a translator type, an input address and the expected NFN address; an
        /// empty expected string means the translator rejects that address.
        /// </summary>
        [Theory]
        [InlineData(typeof(Afp200ToNfnTranslator), "11M05", "L011005")]
        [InlineData(typeof(Afp200ToNfnTranslator), "BelCkt07", "BC 07")]
        [InlineData(typeof(Afp200ToNfnTranslator), "12M05", "")]
        [InlineData(typeof(Afp400ToNfnTranslator), "BC-07", "BC 07")]
        [InlineData(typeof(Afp400ToNfnTranslator), "ZN051", "Zone005")]
        [InlineData(typeof(Afp400ToNfnTranslator), "ZONE5", "Zone05")]
        [InlineData(typeof(Afp400ToNfnTranslator), "M10005", "")]
        [InlineData(typeof(Am2020ToNfnTranslator), "01D23", "L01D023")]
        [InlineData(typeof(Am2020ToNfnTranslator), "01Z23", "")]
        [InlineData(typeof(Am2020ToNfnTranslator), "01M234", "")]
        [InlineData(typeof(Afp400SpbtoNfnTranslator), "Zone05", "Zone05")]
        [InlineData(typeof(Afp400SpbtoNfnTranslator), "L01M05", "")]
        public void TranslatorsMapTheAddressesOfTheirPanelToNfnAndRejectTheRest(Type translator, string address, string expected)
        {
            // Each translator is built through its parameterless constructor and called through
            // the shared interface.
            Assert.Equal(expected, ((IDeviceAddressTranslator)Activator.CreateInstance(translator)).Translate(address));
        }

        // Runs the operation at once, as the progress window does behind its dialog.
        private sealed class ProgressDialog : IProgressDialog, IProgressReporter
        {
            /// <summary>
            /// Calling progress with this object runs the work on the test thread, so Migrate has
            /// finished before it returns; the sta flag is ignored.
            /// </summary>
            public void ShowProgress(Action<IProgressReporter> progress, string title, bool sta = false) => progress(this);

            /// <summary>
            /// Progress and status reports are discarded.
            /// </summary>
            public void SetProgress(int percent)
            {
            }

            public void SetStatus(string status)
            {
            }
        }
    }
}
