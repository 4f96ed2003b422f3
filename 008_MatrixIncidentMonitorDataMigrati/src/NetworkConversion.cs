/*
 * Pairs a legacy network with the network record created from it; it adds no members.
 */
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.IncidentMonitorDataMigration {
    internal sealed class NetworkConversion : ImportConversion<IncidentMonitorNetwork, DbNetwork> {
        public NetworkConversion(IncidentMonitorNetwork legacy, DbNetwork @new) : base(legacy, @new) { }
    }
}
