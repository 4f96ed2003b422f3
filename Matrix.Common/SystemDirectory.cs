namespace Matrix.Common
{
    public sealed class SystemDirectory : ISystemDirectory
    {
        public const string MatrixDbFileName = "Matrix.mdb";

        public const string MatrixDataFileName = "Matrix.dat";

        public SystemDirectory(string directory)
        {
            Directory = directory;
            Backgrounds = new FileSystemDirectory(directory.CombinePaths("Backgrounds", "Images"));
            BackgroundObjects = new FileSystemDirectory(directory.CombinePaths("Backgrounds", "Objects"));
            DeviceIcons = new FileSystemDirectory(directory.CombinePaths("Devices"));
            Labels = new FileSystemDirectory(directory.CombinePaths("Labels"));
            Documents = new FileSystemDirectory(directory.CombinePaths("Documents"));
        }

        public string Directory { get; }

        public string MatrixDbFile => Directory.CombinePaths(MatrixDbFileName);

        public string MatrixDataFile => Directory.CombinePaths(MatrixDataFileName);

        /// <summary>
        /// The floor plan images of the screens.
        /// </summary>
        public FileSystemDirectory Backgrounds { get; }

        /// <summary>
        /// The .draw files that hold the elements drawn on each screen.
        /// </summary>
        public FileSystemDirectory BackgroundObjects { get; }

        public FileSystemDirectory DeviceIcons { get; }

        public FileSystemDirectory Labels { get; }

        public FileSystemDirectory Documents { get; }

        public void CreateSubDirectories()
        {
            foreach (var directory in new[] { Backgrounds, BackgroundObjects, DeviceIcons, Labels, Documents })
                directory.Create();
        }
    }
}
