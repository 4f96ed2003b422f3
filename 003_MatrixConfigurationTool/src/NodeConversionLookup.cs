/*
 * Indexes node conversions by the legacy network number and address, so later merge steps can find
 * a source node's destination counterpart.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    internal sealed class NodeConversionLookup
    {
        public NodeConversionLookup(IEnumerable<NodeConversion> conversions)
        {
            // ToDictionary throws if two conversions share a legacy network and address; ordinal
            // comparison makes address case significant.
            Conversions = conversions.ToDictionary(c => NodeConversion.BuildKey(c.Legacy.NetworkNum, c.Legacy.Address), StringComparer.Ordinal);
        }

        private Dictionary<string, NodeConversion> Conversions { get; }

        public NodeConversion GetValueOrDefault(int network, string node)
        {
            // Returns null when no conversion exists for the key.
            return Conversions.GetValueOrDefault(NodeConversion.BuildKey(network, node));
        }
    }
}
