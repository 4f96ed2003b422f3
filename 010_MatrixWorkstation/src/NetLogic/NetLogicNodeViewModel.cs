/*
 * Holds one selectable node and its devices, kept sorted by device name using ordinal comparison.
 * The cache uses the node address as the name.
 */
using System;
using System.Collections.Generic;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicNodeViewModel
    {
        public ICollection<NetLogicDeviceViewModel> Devices { get; } = new SortedSet<NetLogicDeviceViewModel>(new DeviceComparer());

        public NetLogicNodeViewModel(string name, string address)
        {
            Address = address;
            Name = name;
        }

        public string Address { get; }

        public string Name { get; }

        private class DeviceComparer : IComparer<NetLogicDeviceViewModel>
        {
            public int Compare(NetLogicDeviceViewModel x, NetLogicDeviceViewModel y)
            {
                if (x == null || y == null)
                {
                    return Comparable.NullCompare(x, y);
                }

                int result = string.Compare(x.Name, y.Name, StringComparison.Ordinal);

                if (result == 0)
                {
                    // Ties on name are broken by the default object hash code, so two device
                    // instances with one address usually both stay, while the shared any device
                    // added again is ignored.
                    result = x.GetHashCode().CompareTo(y.GetHashCode());
                }

                return result;
            }
        }
    }
}
