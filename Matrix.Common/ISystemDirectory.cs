namespace Matrix.Common
{
    /// <summary>
    /// The folder of one system: its database, its data file and the folders of its files.
    /// </summary>
    public interface ISystemDirectory : IFileSystemDirectory
    {
        string MatrixDbFile { get; }

        string MatrixDataFile { get; }

        /// <summary>The system's database written as XML.</summary>
        string MatrixXmlFile { get; }

        /// <summary>The system's security log, which the workstation shows.</summary>
        string SecurityLogDbFile { get; }

        FileSystemDirectory Backgrounds { get; }

        FileSystemDirectory BackgroundObjects { get; }

        FileSystemDirectory DeviceIcons { get; }

        FileSystemDirectory Buttons { get; }

        FileSystemDirectory Labels { get; }

        FileSystemDirectory Images { get; }

        FileSystemDirectory Audio { get; }

        FileSystemDirectory Videos { get; }

        FileSystemDirectory Documents { get; }

        /// <summary>
        /// The media files that the database no longer names, moved aside.
        /// </summary>
        FileSystemDirectory Archive { get; }

        void CreateSubDirectories();

        /// <summary>
        /// Deletes every file of the system, its subfolders' files included; the folders stay.
        /// </summary>
        void Clear();

        /// <summary>
        /// Deletes the system's folder with all it holds.
        /// </summary>
        void Delete();
    }
}
