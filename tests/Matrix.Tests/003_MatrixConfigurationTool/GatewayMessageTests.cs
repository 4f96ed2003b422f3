using System;
using System.IO;
using System.Text;
using Matrix.Common;
using MstStatDB = Matrix.Common.Db.MstStatDB;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.ConfigurationTool;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // The data store that the gateway's nodes go to lies under MatrixApplication's static root.
    [Collection("MatrixApplication")]
    public sealed class GatewayMessageTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "GatewayMessageTests-" + Guid.NewGuid());

        public GatewayMessageTests()
        {
            Directory.CreateDirectory(root);
            MatrixApplication.RootPath = root;
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        // A node record as a gateway sends it: address, node type, a dropped field, description.
        private static ClientEventDataRcv Message(ProtEnumMsgCode code, AppType action, string address)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write((uint)code);
            writer.Write(0u);
            writer.Write((uint)action);
            writer.Write(0u);
            foreach (var field in new object[] { address, 7, "x", "Panel " + address })
            {
                if (field is string text)
                {
                    writer.Write((ushort)text.Length);
                    writer.Write(Encoding.Unicode.GetBytes(text));
                }
                else
                {
                    writer.Write((int)field);
                }
            }
            return new ClientEventDataRcv(2, stream.ToArray());
        }

        [Fact]
        public void OnlyANamedDatabaseMessageForTheClientBecomesANode()
        {
            var client = new Client();
            client.Deliver(Message(ProtEnumMsgCode.peMcDbData, AppType.pnClient, "N005"));
            client.Deliver(Message(ProtEnumMsgCode.msgSystemRequest, AppType.pnClient, "N006"));
            client.Deliver(Message(ProtEnumMsgCode.peMcDbData, AppType.Workstation, "N007"));
            client.Deliver(Message(ProtEnumMsgCode.peMcDbData, AppType.pnClient, string.Empty));

            var node = Assert.IsType<ClientNode>(Assert.Single(new ClientMessageImporter().Import(client)));

            Assert.Equal((2u, "N005", 7, "Panel N005"), (node.NetworkId, node.Address, node.NodeType, node.Description));
        }

        // As ClientModule builds it over DataModule's store; a node the network already holds is not added again.
        [Fact]
        public void TheGatewayImporterAddsTheReportedNodesToTheOpenSystem()
        {
            using (var data = new DataModule())
            using (var connection = new ClientConnection())
            {
                data.Initialize();
                foreach (var folder in new[] { "Applications", "LiveData/ConfigurationSystem", "LiveData/Workstation" })
                    Directory.CreateDirectory(Path.Combine(root, folder));
                MstStatDB.Create(data.MatrixFileSystem.Applications.MstStatDbFile);
                MatrixDb.Create(data.MatrixFileSystem.ConfigurationSystem.MatrixDbFile);
                data.DataStore.Load();
                connection.Client.Deliver(Message(ProtEnumMsgCode.peMcDbData, AppType.pnClient, "N005"));
                connection.Client.Deliver(Message(ProtEnumMsgCode.peMcDbData, AppType.pnClient, "N005"));

                var added = new GatewayImporter(connection, data.DataStore).Import(new GatewayAddress(2, AppType.NfnGateway, "10.0.0.2"));

                Assert.Equal(1, added);
                var node = new DbNode();
                Assert.True(data.DataStore.MatrixDb.GetNode(ref node, 2, "N005"));
                Assert.Equal(("Panel N005", 7), (node.Description, node.NodeType));
            }
        }
    }
}
