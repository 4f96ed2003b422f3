namespace Matrix.Common
{
    /// <summary>
    /// The suite's installation folder, with the files that the PC monitor writes there.
    /// </summary>
    public sealed class MatrixDirectory
    {
        public MatrixDirectory(string directory)
        {
            Directory = directory;
        }

        public string Directory { get; }

        /// <summary>
        /// Where backups of the system data go unless the user picks another folder.
        /// </summary>
        public FileSystemDirectory DefaultDataBackup => new FileSystemDirectory(Directory.CombinePaths("Backup"));

        /// <summary>
        /// The local machine report.
        /// </summary>
        public string PcReportFile => Directory.CombinePaths("PCReport.txt");
    }
}
