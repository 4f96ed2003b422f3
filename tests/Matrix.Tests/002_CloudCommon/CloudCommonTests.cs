/*
 * Checks the conversions of gateway messages in Cloud.Common. The first test builds an IFOM from a
 * message's body properties and its gateway, and the second reads the command carried by a command
 * message. The third covers the IFOMEtensions lookups for point types, non-fire statuses, test
 * events and trouble addresses. Message builds each message from alternating keys and values, with
 * gw-1 as its source transmitter.
 */
using System;
using System.Collections.Generic;
using Cloud.Common;
using Matrix.Common.Db;
using Matrix.Workstation;
using Xunit;

namespace Matrix.Tests.CloudCommon
{
    public sealed class CloudCommonTests
    {
        private static IFOMMessage Message(string messageType, params string[] keysAndValues)
        {
            var properties = new List<BodyProperty>();
            // keysAndValues alternates key, value. With an odd count, the last key reads past the
            // end and throws IndexOutOfRangeException.
            for (var i = 0; i < keysAndValues.Length; i += 2)
            {
                properties.Add(new BodyProperty { Key = keysAndValues[i], Value = keysAndValues[i + 1] });
            }
            return new IFOMMessage { MessageType = messageType, SourceTransmitterId = "gw-1", BodyProperties = properties };
        }

        [Fact]
        public void MessageReadsBackAsTypedFields()
        {
            // The keys come in mixed case. EventZone holds only blanks and reads back as an empty
            // string, and there is no PointType key, so that value reads back as 0.
            var message = Message("Event", "NodeAddress", "12", "pointAddress", "L1M005", "eventCode", "113", "EventZone", "  ",
                "GatewayTimestamp", "03/14/2024 09:26:53", "PanelTimestamp", "03/14/2024 09:26:50");

            // The network id 3 comes from the gateway's network, not from the message body.
            var ifom = new IFOM(message, new Gateway(new Network(3), "10.0.0.5"));

            Assert.Equal(3, ifom.NetworkId);
            // GatewyGuid is read back from SourceTransmitterId.
            Assert.Equal("gw-1", ifom.GatewyGuid);
            Assert.Equal(12, ifom.NodeAddress);
            Assert.Equal("L1M005", ifom.PointAddress);
            Assert.Equal(113, ifom.EventCode);
            // The timestamps are read month first: 03/14/2024 is 14 March.
            Assert.Equal(new DateTime(2024, 3, 14, 9, 26, 53), ifom.GatewayTimestamp);
            Assert.Equal(new DateTime(2024, 3, 14, 9, 26, 50), ifom.PanelTimestamp);
            Assert.Equal(0, ifom.PointType);
            Assert.Equal(string.Empty, ifom.EventZone);
        }

        [Fact]
        public void CommandMessageGivesItsCommandAndParameters()
        {
            // The message type is lower case, and Parameters is a JSON object whose values are
            // read back by name.
            var message = Message("command", "CommandName", "RegisterClient", "Parameters", "{\"ClientKey\":\"ws-7\",\"ProfileId\":\"4\"}");

            var command = message.GetCommand();

            Assert.Equal(Command.Type.RegisterClient, command.CommandName);
            Assert.Equal("ws-7", command.GetParameter(Command.Parameter.ClientKey));
            Assert.Equal("4", command.GetParameter(Command.Parameter.ProfileId));
            // A message of another type gives no command, even when it has a CommandName property.
            Assert.Null(Message("Event", "CommandName", "RegisterClient").GetCommand());
        }

        [Fact]
        public void PointTypesEventCodesAndTroubleAddressesMapToTheSuites()
        {
            Assert.Equal(DeviceType.ReleasingZone, IFOMEtensions.GetMatrixZonePointTypeId((int)IFOMPointType.ReleasingZone));
            Assert.Equal(0, IFOMEtensions.GetMatrixZonePointTypeId((int)IFOMPointType.Detector));
            Assert.Equal(Status.ControlPointOn, IFOMEtensions.UpdateStatusForNonFireActivation(0x171, 1, 0x0A05));
            Assert.Equal(Status.AddressableInputOn, IFOMEtensions.UpdateStatusForNonFireActivation(0x72, 1, 0x55));
            Assert.Equal(Status.PointActive, IFOMEtensions.UpdateStatusForNonFireActivation(0x71, 1, 0x0B05));
            // With this set of arguments, the value passed second, 1, comes back unchanged.
            Assert.Equal(1, IFOMEtensions.UpdateStatusForNonFireActivation(0x10, 1, 0x0A05));
            Assert.Equal(170, IFOMEtensions.UpdateToTestEvent(170));
            // The address is T, the network 4, then P, then zero-padded parts: 1 becomes 01, 7
            // becomes 007, 2 becomes 02 and 15 becomes 015.
            Assert.Equal("T4P0100702015", IFOMEtensions.GetSystemTroublePointAddress(4, 1, "7", 2, "15"));
        }
    }
}
