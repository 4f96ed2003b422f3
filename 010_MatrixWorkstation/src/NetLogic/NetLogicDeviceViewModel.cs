/*
 * Holds one selectable device under a node. The cache fills Name and Address with the same device
 * address, and leaves Address null only for the shared any entry, which output lists filter out.
 */
namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicDeviceViewModel
    {
        public NetLogicDeviceViewModel(string name, string address, string key, NetLogicDeviceTypeViewModel deviceType)
        {
            Name = name;
            Address = address;
            Key = key;
            DeviceType = deviceType;
        }

        public string Name { get; }

        public string Address { get; }

        public string Key { get; }

        public NetLogicDeviceTypeViewModel DeviceType { get; }
    }
}
