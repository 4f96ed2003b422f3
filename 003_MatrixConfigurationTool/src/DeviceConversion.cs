/*
 * Pairs a legacy device with its imported counterpart and indexes those pairs by network number,
 * node address and point address. Other merge steps use this index to find a device's destination
 * record from its source record.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    using System.Collections.Generic;
    using System.Linq;

    internal sealed class DeviceConversion : ImportConversion<DbDevice>
    {
        public DeviceConversion(DbDevice legacy, DbDevice @new) : base(legacy, @new)
        {
        }

        /// <summary>
        /// For example, network 5, node "A" and point "B" give "5|A|B".
        /// </summary>
        public static string BuildKey(int networkNum, string nodeAddress, string pointAddress) => 
            $"{networkNum}|{nodeAddress}|{pointAddress}";
    }

    internal sealed class DeviceConversionLookup
    {
        public DeviceConversionLookup(IEnumerable<DeviceConversion> conversions)
        {
            // Keys come from the legacy side only; ToDictionary throws if two conversions produce
            // the same key.
            Conversions = conversions.ToDictionary(c => DeviceConversion.BuildKey(c.Legacy.NetworkNum, c.Legacy.NodeAddress, c.Legacy.Address), System.StringComparer.Ordinal);
        }

        private Dictionary<string, DeviceConversion> Conversions { get; }

        public DeviceConversion GetValueOrDefault(int network, string node, string point)
        {
            return Conversions.GetValueOrDefault(DeviceConversion.BuildKey(network, node, point));
        }

        /// <summary>
        /// Reads the three key parts from the device itself; GetValueOrDefault returns null when
        /// there is no match.
        /// </summary>
        public DeviceConversion GetValueOrDefault(DbDevice device)
        {
            return GetValueOrDefault(device.NetworkNum, device.NodeAddress, device.Address);
        }
    }
}
