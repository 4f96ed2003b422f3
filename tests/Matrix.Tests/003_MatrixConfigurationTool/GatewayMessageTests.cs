/*
 * Checks that ClientMessageImporter turns a client's received gateway messages into nodes. It
 * keeps only database-data messages for the client application that carry an address. Message
 * builds each raw record with BinaryWriter and delivers it as an event from network 2.
 */
using System;
using System.IO;
using System.Text;
using Matrix.Common;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.ConfigurationTool;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    public sealed class GatewayMessageTests
    {
        // A node record as a gateway sends it: address, node type, a dropped field, description.
        private static ClientEventDataRcv Message(ProtEnumMsgCode code, AppType action, string address)
        {
            // Four uint header fields come first, including the code and the action. Then come the
            // fields: strings as a ushort character count followed by UTF-16 bytes, and numbers as
            // 32-bit ints.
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
            // Only this message is kept. The others differ in message code, in application type,
            // or in having an empty address.
            client.Deliver(Message(ProtEnumMsgCode.peMcDbData, AppType.pnClient, "N005"));
            client.Deliver(Message(ProtEnumMsgCode.msgSystemRequest, AppType.pnClient, "N006"));
            client.Deliver(Message(ProtEnumMsgCode.peMcDbData, AppType.Workstation, "N007"));
            client.Deliver(Message(ProtEnumMsgCode.peMcDbData, AppType.pnClient, string.Empty));

            var node = Assert.IsType<ClientNode>(Assert.Single(new ClientMessageImporter().Import(client)));

            // The node takes its network id from the received event and leaves out the dropped
            // field.
            Assert.Equal((2u, "N005", 7, "Panel N005"), (node.NetworkId, node.Address, node.NodeType, node.Description));
        }
    }
}
