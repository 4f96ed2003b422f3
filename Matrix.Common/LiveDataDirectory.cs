namespace Matrix.Common
{
    /// <summary>
    /// The live data folder, which holds the systems of this PC, each in a folder of its own.
    /// </summary>
    public sealed class LiveDataDirectory : IDataDirectory
    {
        public LiveDataDirectory(string directory)
        {
            Directory = directory;
            LiveSystem = new SystemDirectory(directory.CombinePaths("System"));
            ConfigurationSystem = new SystemDirectory(directory.CombinePaths("ConfigurationSystem"));
            ConfigurationTool = new FileSystemDirectory(directory.CombinePaths("ConfigurationTool"));
            Workstation = new FileSystemDirectory(directory.CombinePaths("Workstation"));
            PCMonitor = new FileSystemDirectory(directory.CombinePaths("PCMonitor"));
            NetLogic = new FileSystemDirectory(directory.CombinePaths("NetLogic"));
        }

        public string Directory { get; }

        /// <summary>
        /// The system that the workstation runs.
        /// </summary>
        public ISystemDirectory LiveSystem { get; }

        /// <summary>
        /// The Configuration Tool's working copy of a system, which the workstation imports when
        /// the tool marks it updated in the system data file.
        /// </summary>
        public ISystemDirectory ConfigurationSystem { get; }

        /// <summary>
        /// The Configuration Tool's own files.
        /// </summary>
        public FileSystemDirectory ConfigurationTool { get; }

        /// <summary>
        /// The workstation's own files: its settings, its database and the history.
        /// </summary>
        public FileSystemDirectory Workstation { get; }

        /// <summary>
        /// The PC monitor's files.
        /// </summary>
        public FileSystemDirectory PCMonitor { get; }

        /// <summary>
        /// The NetLogic formulas database's folder.
        /// </summary>
        public FileSystemDirectory NetLogic { get; }

        /// <summary>
        /// The state that the programs of this PC share: the last update of the configuration
        /// system, the user logged in.
        /// </summary>
        public string SystemDataFile => Directory.CombinePaths("System.dat");

        public string ConfigurationToolDataFile => Directory.CombinePaths("ConfigurationTool", "ConfigurationTool.dat");

        public string WsConfigFile => Directory.CombinePaths("Workstation", "WsConfig.dat");

        public string WorkstationDbFile => Directory.CombinePaths("Workstation", "Workstation.mdb");

        public string HistoryDbFile => Directory.CombinePaths("Workstation", "History.mdb");

        /// <summary>
        /// The message the operator records to page with.
        /// </summary>
        public string WorkstationRecordedAudioFile => Directory.CombinePaths("Workstation", "RecordedMessage.wav");

        /// <summary>
        /// The NetLogic formulas (conditions and equations).
        /// </summary>
        public string FormulasDbFile => Directory.CombinePaths("NetLogic", "Formulas.mdb");

        public string PCMonitorFile => Directory.CombinePaths("PCMonitor", "PCMonitor.dat");

        /// <summary>
        /// The page that the PC monitor's web server gives, linking the configuration tools that run.
        /// </summary>
        public string WebConfigurationWebPageFile => Directory.CombinePaths("PCMonitor", "Web", "index.html");

        public string GetFilePath(string fileName)
        {
            return Directory.CombinePaths(fileName);
        }

        public string GetDirectoryPath(string name)
        {
            return Directory.CombinePaths(name);
        }

        public bool ContainsDirectory(string name)
        {
            return System.IO.Directory.Exists(GetDirectoryPath(name));
        }

        public void Create()
        {
            System.IO.Directory.CreateDirectory(Directory);
        }
    }
}
