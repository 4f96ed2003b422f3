/*
 * Brings the workstation config file to version 1. It sets IsNetLogicEnabled from whether the
 * formulas database holds any Conditions rows, then stamps the version and writes the file back,
 * and the version check makes later runs do nothing.
 */
namespace Matrix.Workstation
{
    using Matrix.Common;
    using Matrix.Common.Db;

    internal sealed class WorkstationConfigV1Upgrade
    {
        public WorkstationConfigV1Upgrade(IMatrixFileSystem fileSystem)
        {
            this.FileSystem = fileSystem;
        }

        private IMatrixFileSystem FileSystem { get; }

        public void Upgrade()
        {
            var configFile = new WsConfigFile(this.FileSystem.LiveData.WsConfigFile);
            var config = configFile.Read();
            if (config.Version >= 1) return;

            config.IsNetLogicEnabled = this.HasNetLogicEquations();
            config.Version = 1;
            configFile.Write(config);
        }

        private bool HasNetLogicEquations()
        {
            var hasNetLogicEquations = false;

            if (this.FileSystem.FileExists(this.FileSystem.LiveData.FormulasDbFile))
            {
                using var formulaDb = new AdoDatabase(this.FileSystem.LiveData.FormulasDbFile, WorkstationDB.WorkStationPwd);
                formulaDb.Open();
                // COUNT(ConditionName) counts only rows whose ConditionName is not null. A missing
                // formulas file leaves the result false.
                hasNetLogicEquations = formulaDb.GetRecordCount(@"SELECT COUNT(ConditionName) FROM [Conditions]") > 0;
            }

            return hasNetLogicEquations;
        }
    }
}
