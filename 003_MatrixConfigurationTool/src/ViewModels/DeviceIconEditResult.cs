/*
 * Captures the edited device icon as plain values: network number, node address, device address,
 * icon id and icon file path. They are read once from a `DeviceIconViewModel` at construction, so
 * later edits to that view model do not change the result.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class DeviceIconEditResult
    {

        public DeviceIconEditResult(DeviceIconViewModel item)
        {
            this.Network = item.Network.Value.Value;
            // Requires a node to be selected, since it reads `Address` from the node selection's
            // value.
            this.Node = item.Node.Value.Address;
            this.Address = item.Address.Value;
            this.IconId = item.IconId;
            this.IconFilePath = item.Icon.Value;
        }


        public int Network { get; }

        public string Node { get; }

        public string Address { get; }

        public int IconId { get; }

        public string IconFilePath { get; }


    }
    

}
