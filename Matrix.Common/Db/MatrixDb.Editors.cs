/*
 * Adds to the system database the writes and deletes that edit networks, gateways, nodes, audio
 * groups, audio points and DVC inputs. They are declared on IMatrixDB and carried out by MatrixDb
 * through its DaoDatabase. Each method is one parameterized UPDATE or DELETE keyed by the record's
 * fields. It returns true only when a row was changed. The two deletes of a parent remove its
 * child rows first.
 */
namespace Matrix.Common
{
    /// <summary>The writes of the networks, audio groups and DVC inputs windows.</summary>
    public partial interface IMatrixDB
    {
        bool WriteNetwork(ref DbNetwork network);

        bool DeleteNetwork(ref DbNetwork network);

        bool WriteGateway(ref DbGateway gateway);

        bool DeleteGateway(ref DbGateway gateway);

        bool WriteNode(ref DbNode node);

        bool WriteAudioGroup(ref DbAudioGroup audioGroup);

        bool DeleteAudioGroup(ref DbAudioGroup audioGroup);

        bool DeleteAudioPoint(ref DbAudioPoint point);

        bool WriteDvcInput(ref DbDvcInput input);

        bool DeleteDvcInput(ref DbDvcInput input);
    }

    public sealed partial class MatrixDb
    {
        public bool WriteNetwork(ref DbNetwork network)
        {
            // @p0 is the key even though it comes first in the argument list, because the
            // arguments fill @p0, @p1 and so on in order. NetworkNum therefore picks the row and
            // cannot itself be changed here.
            return Database.ExecuteNonQuery("UPDATE [Network] SET [Description] = @p1, [AppType] = @p2 WHERE [NetworkKey] = @p0", network.NetworkNum, network.Description, network.NetworkType) > 0;
        }

        /// <summary>Also removes the network's gateways; its nodes are left to the caller.</summary>
        public bool DeleteNetwork(ref DbNetwork network)
        {
            // The gateways go first. The result reflects only the network row, so a missing
            // network gives false after the gateway delete has already run.
            Database.ExecuteNonQuery("DELETE FROM [BaseGateway] WHERE [NetworkKey] = @p0", network.NetworkNum);
            return Database.ExecuteNonQuery("DELETE FROM [Network] WHERE [NetworkKey] = @p0", network.NetworkNum) > 0;
        }

        public bool WriteGateway(ref DbGateway gateway)
        {
            // Setting NetworkKey moves the gateway to another network; its GatewayKey stays.
            return Database.ExecuteNonQuery("UPDATE [BaseGateway] SET [NetworkKey] = @p1, [IPAddress] = @p2 WHERE [GatewayKey] = @p0", gateway.GatewayKey, gateway.NetworkNum, gateway.IPAddress) > 0;
        }

        public bool DeleteGateway(ref DbGateway gateway)
        {
            return Database.ExecuteNonQuery("DELETE FROM [BaseGateway] WHERE [GatewayKey] = @p0", gateway.GatewayKey) > 0;
        }

        /// <summary>Stores the description and type of the node with the record's network and address.</summary>
        public bool WriteNode(ref DbNode node)
        {
            // The row is found by network and address, so neither of them can be changed through
            // this call.
            return Database.ExecuteNonQuery("UPDATE [DeviceLocations] SET [Description] = @p2, [NodeType] = @p3 WHERE [Net] = @p0 AND [Node] = @p1", node.NetworkNum, node.Address, node.Description, node.NodeType) > 0;
        }

        public bool WriteAudioGroup(ref DbAudioGroup audioGroup)
        {
            return Database.ExecuteNonQuery("UPDATE [AudioGroups] SET [Name] = @p1, [Type] = @p2, [Input] = @p3 WHERE [AudioGroupKey] = @p0", audioGroup.AudioGroupKey, audioGroup.Description, audioGroup.Type, audioGroup.Input) > 0;
        }

        /// <summary>Also removes the group's points.</summary>
        public bool DeleteAudioGroup(ref DbAudioGroup audioGroup)
        {
            Database.ExecuteNonQuery("DELETE FROM [AudioPoints] WHERE [AudioGroupKey] = @p0", audioGroup.AudioGroupKey);
            return Database.ExecuteNonQuery("DELETE FROM [AudioGroups] WHERE [AudioGroupKey] = @p0", audioGroup.AudioGroupKey) > 0;
        }

        public bool DeleteAudioPoint(ref DbAudioPoint point)
        {
            // Audio points have no key of their own: all four fields must match, and identical
            // points are removed together.
            return Database.ExecuteNonQuery("DELETE FROM [AudioPoints] WHERE [AudioGroupKey] = @p0 AND [LinkType] = @p1 AND [LinkKey] = @p2 AND [ZoneNum] = @p3", point.AudioGroupKey, point.LinkType, point.LinkKey, point.ZoneNum) > 0;
        }

        public bool WriteDvcInput(ref DbDvcInput input)
        {
            // Input is both the number and the key, so renumbering an input takes a delete and a
            // new one.
            return Database.ExecuteNonQuery("UPDATE [DvcInputs] SET [Description] = @p1, [Priority] = @p2, [InputType] = @p3 WHERE [Input] = @p0", input.Input, input.Description, input.Priority, input.InputType) > 0;
        }

        public bool DeleteDvcInput(ref DbDvcInput input)
        {
            return Database.ExecuteNonQuery("DELETE FROM [DvcInputs] WHERE [Input] = @p0", input.Input) > 0;
        }
    }
}
