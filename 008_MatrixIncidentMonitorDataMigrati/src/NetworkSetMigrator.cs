/*
 * Creates one new network for each legacy network whose type is exactly "NFN", using its
 * description and network type 17, and yields each legacy-new pair.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.IncidentMonitorDataMigration {
    internal sealed class NetworkSetMigrator {
        public NetworkSetMigrator(IncidentMonitorDb incidentMonitorDb, MatrixDbAccessor matrixDb) {
            IncidentMonitorDb = incidentMonitorDb;
            MatrixDb = matrixDb;
        }

        private IncidentMonitorDb IncidentMonitorDb { get; }

        private MatrixDbAccessor MatrixDb { get; }

        /// <summary>
        /// Lazy: a network is created only when the caller reaches it, and enumerating twice
        /// creates networks twice.
        /// </summary>
        public IEnumerable<NetworkConversion> Import() {
            foreach (var fvNetwork in IncidentMonitorDb.GetNetworks()
                .Where(n => n.NetworkType == "NFN")) {
                var matrixNetwork = MatrixDb.AddNetwork(fvNetwork.Description, 17);
                yield return new NetworkConversion(fvNetwork, matrixNetwork);
            }
        }
    }
}
