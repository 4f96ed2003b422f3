using Matrix.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Handles mapping files within the system directory of one database to another.
    /// </summary>
    internal sealed class SystemDirectoryMerger
    {
        /// <summary>
        /// A mapping of file paths that have being added.
        /// The key is the file path and the value is the destination file name.
        /// </summary>
        private Dictionary<string, string> FileMap { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemDirectoryMerger"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        public SystemDirectoryMerger(ISystemDirectory source, SystemFileLocator destination)
        {
            Source = source;
            Destination = destination;
        }

        /// <summary>
        /// Gets the source database.
        /// </summary>
        private ISystemDirectory Source { get; }

        /// <summary>
        /// Gets the destination database.
        /// </summary>
        private SystemFileLocator Destination { get; }

        /// <summary>
        /// Copies the specified file from the source path to a destination file.
        /// </summary>
        /// <param name="sourceFileName">Name of the source file.</param>
        /// <param name="destinationFileName">Name of the destination file.</param>
        /// <param name="getPath">Function used to retrieve the path of the source and destination.</param>
        public void CopyFile(string sourceFileName, string destinationFileName, Func<ISystemDirectory, IFileSystemDirectory> getPath)
        {
            var ds = getPath(Source);
            if (ds.Contains(sourceFileName))
            {
                var sourceFilePath = ds.GetFilePath(sourceFileName);
                var fs = getPath(Destination.GetLocalConfigurationSystem());
                fs.AddFile(sourceFilePath, destinationFileName, true);
            }
        }

        /// <summary>
        /// Copies the specified file from the source path to a destination file if it does not exist.
        /// </summary>
        /// <param name="sourceFileName">Name of the source file.</param>
        /// <param name="linkType">Type of the link.</param>
        /// <returns>The copied file name</returns>
        public string CopyFileUnique(string sourceFileName, DbIconLinkTypeEnum linkType)
        {
            switch (linkType)
            {
                case DbIconLinkTypeEnum.Document:
                    // Each link type maps to its own folder, in both the source and the
                    // destination.
                    return CopyFileUnique(sourceFileName, ds => ds.Documents);

                case DbIconLinkTypeEnum.Image:
                    return CopyFileUnique(sourceFileName, ds => ds.Images);

                case DbIconLinkTypeEnum.Sound:
                    return CopyFileUnique(sourceFileName, ds => ds.Audio);
            }

            // Every other link type, including values not listed above, is treated as video.
            return CopyFileUnique(sourceFileName, ds => ds.Videos);
        }

        /// <summary>
        /// Copies the specified file from the source path to a destination file if it does not exist.
        /// </summary>
        /// <param name="sourceFileName">Name of the source file.</param>
        /// <param name="getPath">A function used to access and mange the destination path.</param>
        /// <returns>The copied file name</returns>
        public string CopyFileUnique(string sourceFileName, Func<ISystemDirectory, IFileSystemDirectory> getPath)
        {
            // The same accessor picks the matching folder on both sides, so a source file always
            // lands in the same kind of folder.
            var sourceDirectory = getPath(Source);
            var sourceFile = sourceDirectory.GetFilePath(sourceFileName);

            // A file missing from the source is not copied and its name is returned unchanged, so
            // the caller keeps the old reference.
            if (sourceDirectory.Contains(sourceFileName))
            {
                // A source file already handled in this merge returns the name it got before, so a
                // file shared by many rows is copied only once.
                var mapped = FileMap.GetValueOrDefault(sourceFile, null);
                if (mapped != null)
                {
                    return mapped;
                }

                var newFileName = sourceFileName;
                // Name clash in the destination: identical content reuses the existing file,
                // different content gets a unique name so neither file is overwritten.
                if (Destination.FileExists(sourceFileName, getPath))
                {
                    // Check it's the same file or us a different name
                    if (new FileInfo(sourceFile).FilesEqual(new FileInfo(Destination.GetFile(sourceFileName, getPath))))
                    {
                        FileMap.Add(sourceFile, newFileName);
                        return newFileName;
                    }

                    newFileName = Destination.GetUniqueFileName(sourceFileName, getPath);
                }

                var destinationDirectory = getPath(Destination.GetLocalConfigurationSystem());
                destinationDirectory.AddFile(sourceFile, newFileName, true);
                // Recorded after the copy, keyed on the full source path and ignoring case, so
                // later calls reuse this name.
                FileMap.Add(sourceFile, newFileName);

                return newFileName;
            }

            return sourceFileName;
        }

        /// <summary>
        /// Gets a file path to the source for the file.
        /// </summary>
        /// <param name="sourceFileName">Name of the source file.</param>
        /// <param name="getPath">A function used to access and mange the destination path.</param>
        public string GetSourceFilePath(string sourceFileName, Func<ISystemDirectory, IFileSystemDirectory> getPath)
        {
            var sourceDirectory = getPath(Source);
            return sourceDirectory.GetFilePath(sourceFileName);
        }

        /// <summary>
        /// Gets a file path to the destination for the file.
        /// </summary>
        /// <param name="destinationFileName">Name of the destination file.</param>
        /// <param name="getPath">A function used to access and mange the destination path.</param>
        public string GetDestinationFilePath(string destinationFileName, Func<ISystemDirectory, IFileSystemDirectory> getPath)
        {
            // Falls back to the path inside the local configuration folder when the file is not
            // found, so a path is returned even before the file exists.
            return Destination.GetFile(destinationFileName, getPath) ?? getPath(Destination.GetLocalConfigurationSystem()).GetFilePath(destinationFileName);
        }
    }
}
