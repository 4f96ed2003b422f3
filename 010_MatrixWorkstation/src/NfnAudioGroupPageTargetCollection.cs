/*
 * Builds the page targets of one audio group from the data cache, once, at construction. It
 * creates one AOA network entry for each network number reached by the group's zones, devices or
 * nodes, a zone flag table for each network, a PAM point for each device and a Dvc entry for each
 * node. Load runs only from the constructor, so the collection reflects the cache at that moment.
 * The public sequences expose the built lists and dictionaries. Each network entry carries up to
 * two gateway IP addresses, looked up through CreateNetworkList.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Interop.LdcAoaKernel;
using AoaNetwork = Matrix.Common.Interop.LdcAoaKernel.Network;

namespace Matrix.Workstation
{
    internal sealed class NfnAudioGroupPageTargetCollection
    {
        private readonly Dictionary<int, AoaNetwork> _networks = new Dictionary<int, AoaNetwork>();
        private readonly List<PamPoint> _pamPoints = new List<PamPoint>();
        private readonly Dictionary<int, Zone> _zones = new Dictionary<int, Zone>();
        private readonly List<Dvc> _nodes = new List<Dvc>();


        public NfnAudioGroupPageTargetCollection(int audioGroupKey, IMatrixDataCache matrixDb)
        {
            AudioGroupKey = audioGroupKey;
            MatrixDb = matrixDb;
            Load();
        }

        private IMatrixDataCache MatrixDb { get; }

        private int AudioGroupKey { get; }

        public IEnumerable<AoaNetwork> Networks => _networks.Values;

        public IEnumerable<PamPoint> PamPoints => _pamPoints;

        public IEnumerable<Zone> NetworkZones => _zones.Values;

        public IEnumerable<Dvc> Nodes => _nodes;

        private void Load()
        {
            AudioGroup audioGroup = MatrixDb.GetAudioGroup(AudioGroupKey);
            // An unknown group key leaves every target list empty instead of throwing.
            if (audioGroup == null)
            {
                return;
            }
            foreach (AudioGroup.Zone audioGroupZone in audioGroup.Zones)
            {
                // Network entries are keyed by network number, so a network reached by several
                // zones, devices or nodes is created only once.
                if (!_networks.ContainsKey(audioGroupZone.Network))
                {
                    _networks.Add(audioGroupZone.Network, CreateNetworkList(audioGroupZone.Network));
                }

                // One Zone per network holds a byte flag for each network zone. Zone numbers are
                // 1-based, so zone 3 sets index 2 to 1, and a number of 0 or above
                // NetworkZoneCount throws IndexOutOfRangeException.
                if (!_zones.TryGetValue(audioGroupZone.Network, out Zone networkZone))
                {
                    networkZone = new Zone
                    {
                        Net = audioGroupZone.Network,
                        Zones = new byte[NfnAudioClient.NetworkZoneCount]
                    };

                    _zones.Add(audioGroupZone.Network, networkZone);
                }

                networkZone.Zones[audioGroupZone.Number - 1] = 1;
            }

            foreach (IDevice connection in audioGroup.Devices)
            {
                if (!_networks.ContainsKey(connection.Node.Network.Address))
                {
                    _networks.Add(connection.Node.Network.Address, CreateNetworkList(connection.Node.Network.Address));
                }

                // Node addresses are a one-character prefix and a number. Nodes that do not parse
                // are skipped here and in the Nodes loop below.
                if (!string.IsNullOrEmpty(connection.Node.Address) &&
                    int.TryParse(connection.Node.Address.Substring(1), out int nodeNumber))
                {
                    // DSNum comes from the device's own address, while Node is the number parsed
                    // from its node's address; for example, node address X7 gives Node 7.
                    _pamPoints.Add(new PamPoint
                    {
                        Net = connection.Node.Network.Address,
                        DSNum = (int)NfnAudioClient.GetDSNumFromPamPointAddress(connection.Address),
                        Node = nodeNumber
                    });
                }
            }

            foreach (INode node in audioGroup.Nodes)
            {
                if (!_networks.ContainsKey(node.Network.Address))
                {
                    _networks.Add(node.Network.Address, CreateNetworkList(node.Network.Address));
                }

                if (!string.IsNullOrEmpty(node.Address) &&
                    int.TryParse(node.Address.Substring(1), out int nodeNumber))
                {
                    // Mode carries the audio group type as its integer value and is the same for
                    // every node in the group.
                    _nodes.Add(new Dvc
                    {
                        Net = node.Network.Address,
                        Node = nodeNumber,
                        Mode = (int)audioGroup.GroupType
                    });
                }
            }
        }

        private AoaNetwork CreateNetworkList(int networkNumber)
        {
            AoaNetwork network = new AoaNetwork
            {
                Net = networkNumber,
                PrimaryIP = null,
                SecondaryIP = null,
            };

            // PrimaryIP and SecondaryIP stay null when the cache has no such network or too few
            // gateways. Only the first two gateways, in the order the cache returns them, are
            // used.
            if (MatrixDb.GetNetwork(networkNumber) != null)
            {
                List<IGateway> gateways = MatrixDb.GetNetwork(networkNumber).Gateways.ToList();
                if (gateways.Count > 0)
                {
                    network.PrimaryIP = gateways[0].IpAddress.ToIPAddress();
                }

                if (gateways.Count > 1)
                {
                    network.SecondaryIP = gateways[1].IpAddress.ToIPAddress();
                }
            }

            return network;
        }
    }
}
