namespace Matrix.Common
{
    /// <summary>
    /// The folder of one system: its database, its data file and the folders of its files.
    /// </summary>
    public interface ISystemDirectory
    {
        string Directory { get; }

        string MatrixDbFile { get; }

        string MatrixDataFile { get; }

        FileSystemDirectory Backgrounds { get; }

        FileSystemDirectory BackgroundObjects { get; }

        FileSystemDirectory DeviceIcons { get; }

        FileSystemDirectory Labels { get; }

        FileSystemDirectory Documents { get; }

        void CreateSubDirectories();
    }
}
