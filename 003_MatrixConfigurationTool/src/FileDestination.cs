using System;
using System.IO;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// The folder of the configuration system that a kind of file goes to, as the file locator
    /// finds it.
    /// </summary>
    internal sealed class FileDestination
    {
        public FileDestination(SystemFileLocator locator, Func<ISystemDirectory, IFileSystemDirectory> getPath)
        {
            Locator = locator;
            GetPath = getPath;
        }

        private SystemFileLocator Locator { get; }

        private Func<ISystemDirectory, IFileSystemDirectory> GetPath { get; }

        private IFileSystemDirectory LocalDirectory => GetPath(Locator.GetLocalConfigurationSystem());

        /// <summary>
        /// The folder below the system folder, for example "Buttons" or "Backgrounds\Images".
        /// </summary>
        public string RelativePath => LocalDirectory.Directory.Substring(Locator.GetLocalConfigurationSystem().Directory.Length).Trim('\\', '/');

        /// <summary>
        /// The folder of the local configuration system.
        /// </summary>
        public string DefaultDirectory => LocalDirectory.Directory;

        /// <summary>
        /// The path of the named file in the first system folder that holds it, or null.
        /// </summary>
        public string GetFilePath(string fileName) => Locator.GetFile(fileName, GetPath);

        /// <summary>
        /// As GetFilePath, falling back to the default icon and then to the unknown icon.
        /// </summary>
        public string GetIconFilePath(string fileName, string @default = null) => Locator.GetIconFile(fileName, GetPath, @default);

        /// <summary>
        /// Whether a file of the same name is in the system folders, wherever the path points.
        /// </summary>
        public bool ContainsFileName(string filePath) => Locator.FileExists(Path.GetFileName(filePath), GetPath);

        /// <summary>
        /// Whether the path is a file of the system folders themselves.
        /// </summary>
        public bool ContainsFilePath(string filePath) => ContainsFileName(filePath) && Locator.ContainsDirectory(Path.GetDirectoryName(filePath), GetPath);

        /// <summary>
        /// Copies the file into the local folder, replacing a file of the same name.
        /// </summary>
        /// <returns>The path of the copy.</returns>
        public string OverwriteFile(string filePath)
        {
            LocalDirectory.AddFile(filePath, true);
            return LocalDirectory.GetFilePath(Path.GetFileName(filePath));
        }

        /// <summary>
        /// Copies the file into the local folder under a name that no system folder holds yet.
        /// </summary>
        /// <returns>The path of the copy.</returns>
        public string CopyFileUnique(string filePath)
        {
            var fileName = Locator.GetUniqueFileName(Path.GetFileName(filePath), GetPath);
            LocalDirectory.AddFile(filePath, fileName, false);
            return LocalDirectory.GetFilePath(fileName);
        }
    }
}
