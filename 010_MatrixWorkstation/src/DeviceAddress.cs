/*
 * Immutable value that holds a device's network number, node and device identifiers, set once
 * through the constructor.
 */
namespace Matrix.Workstation
{
    internal sealed class DeviceAddress
    {
        public DeviceAddress(int network, string node, string device)
        {
            Network = network;
            Node = node;
            Device = device;
        }

        public int Network { get; }

        public string Node { get; }

        public string Device { get; }
    }
}
