/*
 * Reads the data file, replaces its time server and system mode with values from the legacy
 * campus, and writes it back. All other fields are written back as they were read.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.IncidentMonitorDataMigration {
    internal sealed class SystemOptionsMigrator {
        public SystemOptionsMigrator(IncidentMonitorDb incidentMonitorDb, MatrixDataFile matrixDataFile) {
            IncidentMonitorDb = incidentMonitorDb;
            MatrixDataFile = matrixDataFile;
        }

        private IncidentMonitorDb IncidentMonitorDb { get; }

        private MatrixDataFile MatrixDataFile { get; }
        
        public void Import() {
            var campus = IncidentMonitorDb.GetCampus();
            var matrixData = MatrixDataFile.Read();
            
            matrixData.SntpIP = campus.TimeServer.DefaultIfEmpty(string.Empty);
            // A null legacy mode becomes 0 before GetEnumValueOrDefault maps it to SystemModeEnum,
            // with default(SystemModeEnum) as the fallback.
            matrixData.SystemMode = campus.SystemMode.GetValueOrDefault(0).GetEnumValueOrDefault(default(SystemModeEnum));
            
            MatrixDataFile.Write(matrixData);
        }
    }
}
