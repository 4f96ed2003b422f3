/*
 * Pairs a legacy incident-monitor object with the Matrix icon screen it was imported as, and
 * passes both to the base ImportConversion.
 */
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.IncidentMonitorDataMigration {
    internal sealed class DeviceConversion : ImportConversion<IncidentMonitorObject, DbIconScreen> {
        #region Constructors

        public DeviceConversion( IncidentMonitorObject legacy, DbIconScreen @new ) : base(legacy, @new) { }

        #endregion
    }
}
