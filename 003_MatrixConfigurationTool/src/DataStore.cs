/*
 * Holds the configuration tool's open databases and data files and the values read from them. Load
 * must run before anything else: it opens the stat database once, reopens the matrix database,
 * creates the file objects, reads the matrix and configuration data, and builds the workstation
 * info. The other methods read and write through those file objects, so calling them before Load
 * fails on null properties. Dispose releases the two databases.
 */
using System;
using System.Linq;

using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.ConfigurationTool
{
    internal sealed class DataStore : IDataStore
    {
        public DataStore(IMatrixFileSystem fileSystem)
        {
            FileSystem = fileSystem;
        }

        private IMatrixFileSystem FileSystem { get; }
        private MatrixDataFile MatrixDataFile { get; set; }
        private SystemDataFile SystemDataFile { get; set; }
        private ConfigurationDataFile ConfigurationDataFile { get; set; }
        public IMstStatDB MstStatDb { get; private set; }
        public IMatrixDB MatrixDb { get; private set; }
        public IPluginFileReader PluginFile { get; private set; }
        

        public MatrixData MatrixData { get; private set; }
        public ConfigurationData ConfigurationData { get; private set; }
        public string SystemDescription { get; set; }
        public WorkstationInfo WorkstationInfo { get; private set; }

        /// <summary>
        ///     Reads the values from the matrix data file into MatrixData.
        /// </summary>
        public void ReadMatrixData()
        {
            // This replaces any unsaved edits held in MatrixData with the file's current contents.
            MatrixData = MatrixDataFile.Read();
        }

        public void SaveConfigToolData()
        {
            ConfigurationDataFile.Write(ConfigurationData);
        }

        /// <summary>
        /// The result is true when the number of nodes across all networks differs from the number
        /// of assignments to the workstation's test monitoring profile. For example, 12 nodes and
        /// 12 assignments give false, while 12 nodes and 11 assignments give true. Each read
        /// queries the database again.
        /// </summary>
        public bool IsTestMonitoringActive
        {
            get
            {
                var numberOfNodes = MatrixDb.GetNetworkList().ToList()
                   .SelectMany(network => MatrixDb.GetNodeList(network.NetworkNum).ToList())
                    .Count();

                var profile = MatrixDb.GetMonitoringProfileList().FirstOrDefault(p => p.MonitoringProfileKey == WorkstationInfo.TestMonitoringProfileId);

                var numberOfAssignments = MatrixDb.GetMonitoringProfileAssignmentList(WorkstationInfo.TestMonitoringProfileId).Count();

                return numberOfNodes != numberOfAssignments;
            }
        } 

        /// <summary>
        ///     Opens the databases and data files and loads their values into the DataStore.
        /// </summary>
        public void Load()
        {
            // The stat database is opened only on the first Load and kept across later calls,
            // because PluginFile is rebuilt from it below.
            if (MstStatDb == null)
            {
                MstStatDb = new MstStatDB(FileSystem.Applications.MstStatDbFile);
            }

            // The matrix database is reopened on every Load, so the previous connection is
            // disposed before it is replaced.
            if (MatrixDb != null)
            {
                MatrixDb.Dispose();
            }

            MatrixDb = new MatrixDb(FileSystem.ConfigurationSystem.MatrixDbFile);
            PluginFile = new PluginFileReader(MstStatDb, FileSystem);
            SystemDataFile = new SystemDataFile(FileSystem.LiveData.SystemDataFile);
            MatrixDataFile = new MatrixDataFile(FileSystem.ConfigurationSystem.MatrixDataFile);
            MatrixData = MatrixDataFile.Read();
            // Only Load copies the description out. ReadMatrixData and SaveMatrixData leave
            // SystemDescription as it is.
            SystemDescription = MatrixData.SystemDescription;
            ConfigurationDataFile = new ConfigurationDataFile(FileSystem.LiveData.ConfigurationToolDataFile);
            ConfigurationData = ConfigurationDataFile.Read();

            var workstationConfigurationFile = new WsConfigFile(FileSystem.LiveData.WsConfigFile);
            var workstationDatabase = new WorkstationDB(FileSystem.LiveData.WorkstationDbFile);

            // This is built last because it needs the MatrixDb opened above.
            WorkstationInfo = new WorkstationInfo(workstationConfigurationFile, workstationDatabase, MatrixDb);
        }

        public void SaveMatrixData()
        {
            MatrixDataFile.Write(MatrixData);
            // The file is read back after writing, so MatrixData holds the values as they were
            // stored.
            ReadMatrixData();
        }

        public void SetLastUpdate()
        {
            SystemDataFile.WriteLastUpdate(DateTime.Now);
        }

        public int GetCurrentlyLoggedInUserId()
        {
            // The system data file is read on each call, so the user id is never cached.
            return SystemDataFile.Read().CurrentlyLoggedInUserId;
        }

        public void Dispose()
        {
            MatrixDb?.Dispose();
            MstStatDb?.Dispose();
        }
    }
}
