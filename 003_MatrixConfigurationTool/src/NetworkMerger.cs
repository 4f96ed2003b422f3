using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Merges networks/systems from the legacy database to the 5.0 DB
    /// </summary>
    internal sealed class NetworkMerger : DatabaseMergeStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkMerger" /> class.
        /// </summary>
        /// <param name="sourceDb"></param>
        /// <param name="destinationDb"></param>
        /// <param name="fileSystem"></param>
        /// <param name="progressReporter"></param>
        public NetworkMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger fileSystem,
            IProgressReporter progressReporter) : base(sourceDb, destinationDb, fileSystem, progressReporter)
        {
        }

        /// <summary>
        /// Imports the networks from the legacy db into MX5.1 db
        /// </summary>
        /// <returns></returns>
        public IEnumerable<NetworkConversion> Run()
        {

            // The system mode is read from the destination data file, so the network limit and the
            // allowed network types follow the current site, not the legacy one.
            var matrixData =
                new MatrixDataFile(FileSystem.GetDestinationFilePath(SystemDirectory.MatrixDataFileName,
                    (ISystemDirectory s) => s));

            var conversions = new List<NetworkConversion>();

            var systemMode = matrixData.Read().SystemMode;

            // Example: if the mode allows 4 networks, up to 5 entries may exist in the
            // destination, because the site network counts as one of them.
            var maxNetworks = SystemModeInfo.MaxNetworks(systemMode) + 1; // The 1 includes the site itself

            var source = GetNetworks(SourceDb);
            var destination = GetNetworks(DestinationDb);

            // Descriptions are made unique against the destination networks with a 15 character
            // limit, so an imported network never reuses an existing name.
            var getNetworkDescription = destination.GetUniqueNameFunction(x => x.Network.Description, 15);

            source.ForEachWithProgress((DbGatewayNetwork old) =>
            {

                //Site network
                if (old.Network.NetworkNum == 1)
                {
                    // Network 1 is the site on both sides and is always mapped to the existing
                    // destination site rather than created; this throws if the destination has no
                    // network 1.
                    var site = destination.First(d => d.Network.NetworkNum == 1).Network;
                    conversions.Add(new NetworkConversion(old.Network, site));
                    return;
                }

                // Networks are matched by gateway IP, not by number or name, because numbers are
                // reassigned in the destination.
                var oldIps = old.Gateways.Select(g => g.IPAddress).ToHashSet();

                //check to see if there is a network of the same type, and if it has a gateway with the same IP
                foreach (var net in destination.Where(net => net.Network.NetworkType == old.Network.NetworkType))
                {
                    var all = net.Gateways.Select(g => g.IPAddress);

                    // A single shared IP on a network of the same type is enough to treat the two
                    // networks as the same.
                    if (all.Any(ip => oldIps.Contains(ip)))
                    {
                        //Existing network
                        conversions.Add(new NetworkConversion(old.Network, net.Network));
                        return;
                    }
                }

                //new network
                //If the network has hardware host devices (gateways), is allowed, and doesn't exceed the max, add it                
                if ((old.Gateways.Count > 0) && (destination.Count < maxNetworks) && SystemModeInfo.IsAppTypeAllowedKey(systemMode, (AppType)old.Network.NetworkType))
                {                    
                    var network = new DbNetwork();                    
                    DestinationDb.NewNetwork(ref network, getNetworkDescription(old), old.Network.NetworkType);
                    var ncon = new NetworkConversion(old.Network, network);
                    conversions.Add(ncon);

                    var newGateways = new List<DbGateway>();
                    foreach (var gateway in old.Gateways)
                    {
                        var dest = new DbGateway();
                        DestinationDb.NewGateway(ref dest, network.NetworkNum, gateway.IPAddress);
                        newGateways.Add(dest);
                    }

                    // The new network is added to the working list so that later source networks
                    // can match its gateways and the count check sees it.
                    destination.Add(new DbGatewayNetwork(network, newGateways));
                }
            }, ProgressReporter);

            return conversions;
        }

        /// <summary>
        /// Gets the networks
        /// </summary>
        /// <param name="db">The database</param>
        /// <returns></returns>
        private static List<DbGatewayNetwork> GetNetworks(IMatrixDB db)
        {
            // Each list is materialised before the per-network gateway query runs, so no database
            // enumeration stays open during the nested reads.
            return db.GetNetworkList()
                .ToList()
                .Select(net => new DbGatewayNetwork(net, db.GetGatewayList(net.NetworkNum).ToList()))
                .ToList();
        }

        /// <summary>
        /// Represents a network and its gateways
        /// </summary>
        private class DbGatewayNetwork
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="DbGatewayNetwork" /> class.
            /// </summary>
            /// <param name="network">The network</param>
            /// <param name="gateways">The gateways</param>
            public DbGatewayNetwork(DbNetwork network, IEnumerable<DbGateway> gateways)
            {
                Network = network;
                Gateways = gateways.ToList();
            }

            /// <summary>
            /// Gets the network
            /// </summary>
            public DbNetwork Network { get; }

            /// <summary>
            /// Gets the gateways that belong to this network
            /// </summary>
            public IReadOnlyCollection<DbGateway> Gateways { get; }
        }
    }
}
