using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Assist in finding and creating files that are local to the configuration system.
    /// </summary>
    internal sealed class SystemFileLocator
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SystemFileLocator"/> class.
        /// </summary>
        /// <param name="fileSystem">Provides access to known system directories.</param>
        public SystemFileLocator(IMatrixFileSystem fileSystem)
        {
            this.FileSystem = fileSystem;
            // The configuration system is always the first entry, and GetLocalConfigurationSystem
            // relies on that.
            this.SystemDirectories = new List<ISystemDirectory> { this.FileSystem.ConfigurationSystem };
        }

        /// <summary>
        /// Gets a list of system directories to search for relevant files.
        /// </summary>
        private ICollection<ISystemDirectory> SystemDirectories { get; }

        /// <summary>
        /// Gets the file system that contains known system directories.
        /// </summary>
        private IMatrixFileSystem FileSystem { get; }

        /// <summary>
        /// If the configuration is for a live system.
        /// </summary>
        public bool IsLiveSystem { get; private set; }

        /// <summary>
        /// Reset the search directories.
        /// This will remove the live system if it has been added.
        /// </summary>
        /// <param name="isLive">Flags the configuration as live.</param>
        /// <param name="useLiveSystem">Adds the live system to the search directories.</param>
        public void Reset(bool isLive, bool useLiveSystem)
        {
            this.IsLiveSystem = isLive;

            // Clearing the list and adding the configuration system back keeps it first and drops
            // any live system added earlier.
            this.SystemDirectories.Clear();
            this.SystemDirectories.Add(this.FileSystem.ConfigurationSystem);

            if (useLiveSystem)
            {
                this.SystemDirectories.Add(this.FileSystem.LiveSystem);
            }
        }

        /// <summary>
        /// Gets the last system directory is the live system.
        /// </summary>
        /// <returns>The live system.</returns>
        public ISystemDirectory GetLiveSystem()
        {
            // If no live system was added, this returns the configuration system, because it is
            // then the only entry.
            return this.SystemDirectories.Last();
        }

        /// <summary>
        /// Gets the first system directory is the active system.
        /// </summary>
        /// <returns>The active system.</returns>
        public ISystemDirectory GetLocalConfigurationSystem()
        {
            return this.SystemDirectories.First();
        }

        /// <summary>
        /// Finds the {Filename} in the local configuration system.
        /// </summary>
        /// <param name="fileName">The file name in system directory.</param>
        /// <param name="getPath">Returns the file path based on the name.</param>
        /// <returns>Gets the file path if found else null.</returns>
        public string GetFile(string fileName, System.Func<ISystemDirectory, IFileSystemDirectory> getPath)
        {
            // Return the path from the first directory that contains the file.
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                // Directories are searched in list order, so a file in the configuration system
                // takes precedence over one in the live system.
                IEnumerable<IFileSystemDirectory> subDirs = this.SystemDirectories.Select(dir => getPath(dir)).Where(subDirectory => subDirectory.Contains(fileName));
                return subDirs.Select(subDirectory => subDirectory.GetFilePath(fileName)).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Checks the local configuration system for matching directory.
        /// </summary>
        /// <param name="directory">The directory name.</param>
        /// <param name="getPath">When true will search for matching directory path.</param>
        /// <returns>Returns true if found else false.</returns>
        public bool ContainsDirectory(string directory, System.Func<ISystemDirectory, IFileSystemDirectory> getPath)
        {
            return this.SystemDirectories.Select(dir => getPath(dir).Directory).Any(d => string.Compare(d, directory, System.StringComparison.OrdinalIgnoreCase) == 0);
        }

        /// <summary>
        /// Contains helper method for file operation destinations.
        /// </summary>
        /// <param name="getPath">Returns the file path based on the name.</param>
        /// <returns>Returns the new <see cref="FileDestination"/>.</returns>
        public FileDestination GetDestination(System.Func<ISystemDirectory, IFileSystemDirectory> getPath)
        {
            return new FileDestination(this, getPath);
        }

        /// <summary>
        /// Gets the file name if it does not exist, else gets a unique <paramref name="fileName"/>.
        /// </summary>
        /// <param name="fileName">The file name to check.</param>
        /// <param name="getPath">Returns the file path based on the name.</param>
        /// <returns>The unique file name.</returns>
        public string GetUniqueFileName(string fileName, System.Func<ISystemDirectory, IFileSystemDirectory> getPath)
        {
            string name = FileSystem.GetFileNameWithoutExtension(fileName);
            string extension = System.IO.Path.GetExtension(fileName);
            int index = 0;
            // Names are tried as name(1), name(2) and so on until none of the search directories
            // holds a file by that name.
            while (this.FileExists(fileName, getPath))
            {
                fileName = $"{name}({++index}){extension}";
            }

            return fileName;
        }

        /// <summary>
        /// Checks if file exists.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="getPath">Returns the file path based on the name.</param>
        /// <returns>Returns true if file exists else false.</returns>
        public bool FileExists(string fileName, System.Func<ISystemDirectory, IFileSystemDirectory> getPath)
        {
            return this.GetFile(fileName, getPath) != null;
        }

        /// <summary>
        /// Gets the icon path.
        /// </summary>
        /// <param name="fileName">The icon file name.</param>
        /// <param name="getPath">Gets a file system directory.</param>
        /// <param name="default">Optional default filename.</param>
        /// <returns>The found icon path or returns the unknown icon path.</returns>
        public string GetIconFile(string fileName, System.Func<ISystemDirectory, IFileSystemDirectory> getPath, string @default = null)
        {
            // The unknown icon is looked up in the DeviceIcons directory rather than through
            // getPath, so it is found even when getPath points somewhere else. A null or blank
            // default is skipped because GetFile returns null for it.
            return this.GetFile(fileName, getPath) ?? this.GetFile(@default, getPath) ?? this.GetFile(DbIcon.UnknownIcon, dir => dir.DeviceIcons);
        }
    }
}
