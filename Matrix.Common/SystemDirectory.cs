using System.IO;

namespace Matrix.Common
{
    public sealed class SystemDirectory : FileSystemDirectory, ISystemDirectory
    {
        public const string MatrixDbFileName = "Matrix.mdb";

        public const string MatrixDataFileName = "Matrix.dat";

        public SystemDirectory(string directory)
            : base(directory)
        {
            Backgrounds = new FileSystemDirectory(directory.CombinePaths("Backgrounds", "Images"));
            BackgroundObjects = new FileSystemDirectory(directory.CombinePaths("Backgrounds", "Objects"));
            DeviceIcons = new FileSystemDirectory(directory.CombinePaths("Devices"));
            Buttons = new FileSystemDirectory(directory.CombinePaths("Buttons"));
            Labels = new FileSystemDirectory(directory.CombinePaths("Labels"));
            Images = new FileSystemDirectory(directory.CombinePaths("Images"));
            Audio = new FileSystemDirectory(directory.CombinePaths("Audio"));
            Videos = new FileSystemDirectory(directory.CombinePaths("Videos"));
            Documents = new FileSystemDirectory(directory.CombinePaths("Documents"));
            Archive = new FileSystemDirectory(directory.CombinePaths("Archive"));
        }

        public string MatrixDbFile => Directory.CombinePaths(MatrixDbFileName);

        public string MatrixDataFile => Directory.CombinePaths(MatrixDataFileName);

        public string MatrixXmlFile => Directory.CombinePaths("Matrix.xml");

        /// <summary>
        /// The security log delivered with the system (SecurityLog.mdb, as the Configuration Tool keeps
        /// it at MatrixFileSystem.SecurityLogDbPath).
        /// </summary>
        public string SecurityLogDbFile => Directory.CombinePaths("SecurityLog.mdb");

        /// <summary>
        /// The floor plan images of the screens.
        /// </summary>
        public FileSystemDirectory Backgrounds { get; }

        /// <summary>
        /// The .draw files that hold the elements drawn on each screen.
        /// </summary>
        public FileSystemDirectory BackgroundObjects { get; }

        public FileSystemDirectory DeviceIcons { get; }

        /// <summary>
        /// The icons of the macro, audio and navigation buttons.
        /// </summary>
        public FileSystemDirectory Buttons { get; }

        public FileSystemDirectory Labels { get; }

        /// <summary>
        /// The linked media that the icons open: images, sounds, videos and documents.
        /// </summary>
        public FileSystemDirectory Images { get; }

        public FileSystemDirectory Audio { get; }

        public FileSystemDirectory Videos { get; }

        public FileSystemDirectory Documents { get; }

        public FileSystemDirectory Archive { get; }

        public void CreateSubDirectories()
        {
            foreach (var directory in new[] { Backgrounds, BackgroundObjects, DeviceIcons, Buttons, Labels, Images, Audio, Videos, Documents, Archive })
                directory.Create();
        }

        public void Clear()
        {
            foreach (var file in GetFiles(true))
                File.Delete(file);
        }

        public void Delete()
        {
            System.IO.Directory.Delete(Directory, true);
        }
    }
}
