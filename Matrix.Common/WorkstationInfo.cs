using Matrix.Common.Db;

namespace Matrix.Common
{
    /// <summary>
    /// What the Configuration Tool reads of the workstation on this PC.
    /// </summary>
    public sealed class WorkstationInfo
    {
        public WorkstationInfo(WsConfigFile wsConfigFile, WorkstationDB workstationDb, IMatrixDB matrixDb)
        {
            WsConfigFile = wsConfigFile;
            WorkstationDb = workstationDb;
        }

        private WsConfigFile WsConfigFile { get; }

        private WorkstationDB WorkstationDb { get; }

        /// <summary>
        /// The monitoring profile that the workstation shows (the ActiveMonitoringProfile line of
        /// WsConfig.dat); 0 when none is set.
        /// </summary>
        public int ActiveMonitoringProfile
        {
            get
            {
                using (var file = new KeyValueFile(WsConfigFile.FileName))
                {
                    return int.TryParse(file.Get("ActiveMonitoringProfile", null), out var id) ? id : 0;
                }
            }
        }

        /// <summary>
        /// The monitoring profile that the workstation's test monitoring uses; 0 when none is set.
        /// </summary>
        public int TestMonitoringProfileId => int.TryParse(WorkstationDb.GetParameter("TestMonitoringProfile")?.Value, out var id) ? id : 0;
    }
}
