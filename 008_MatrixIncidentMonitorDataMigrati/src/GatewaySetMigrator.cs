/*
 * Copies each legacy gateway's IP address into the Matrix database under the network number of its
 * converted network. Import makes one pass over the legacy gateways and looks up each one's
 * network in the supplied conversions by legacy id.
 */
using Matrix.Common;
using Matrix.Common.Db;
using System.Collections.Generic;
using static System.Linq.Enumerable;

namespace Matrix.IncidentMonitorDataMigration {
    internal sealed class GatewaySetMigrator {
        public GatewaySetMigrator( IncidentMonitorDb incidentMonitorDb, MatrixDbAccessor matrixDb, IEnumerable<NetworkConversion> networkConversions ) {
            IncidentMonitorDb = incidentMonitorDb;
            MatrixDb = matrixDb;
            NetworkConversions = networkConversions;
        }

        #region Properties

        private IncidentMonitorDb IncidentMonitorDb { get; }

        private MatrixDbAccessor MatrixDb { get; }

        private IEnumerable<NetworkConversion> NetworkConversions { get; }

        #endregion

        #region Methods

        public void Import() {
            foreach ( IncidentMonitorGateway fvGateway in IncidentMonitorDb.GetGateways() ) {
                // A gateway whose network has no conversion is skipped without error. A network
                // with several gateways gets one AddGateway call per gateway.
                NetworkConversion networkConversion = NetworkConversions.FirstOrDefault(n => n.Legacy.Id == fvGateway.NetworkId);
                if ( networkConversion != null ) { MatrixDb.AddGateway(networkConversion.New.NetworkNum, fvGateway.IpAddress); }
            }
        }

        #endregion
    }
}
