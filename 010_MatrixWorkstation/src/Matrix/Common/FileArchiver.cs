/*
 * Removes media that the database no longer references from the live system directories. Run loads
 * the file revision list into FileRevisions once. Then, for each media directory, it builds the
 * names the database uses and asks FindUnusedFiles for the files on disk outside that set. Unused
 * background draw files are deleted outright; every other unused file goes to ArchiveFile. Each
 * removed file also has its matching revision records deleted by DeleteFileRevision, which
 * searches the list loaded at the start of Run, so that list must be loaded before any file is
 * handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Matrix.Common
{
    public sealed class FileArchiver : IFileArchiver
    {
        /// <summary>
        /// Revision records cached by Run; DeleteFileRevision searches this list instead of
        /// querying the database for each file.
        /// </summary>
        private List<DbFileRevision> FileRevisions { get; set; } = new List<DbFileRevision>();

        public FileArchiver(IMatrixFileSystem fileSystem)
        {
            FileSystem = fileSystem;
        }

        private IMatrixFileSystem FileSystem { get; }

        public void Run(IMatrixDB matrixDb)
        {
            // Find unused media files in background directory
            FileRevisions = matrixDb.GetFileRevisionList().ToList();
            // Screens with no background image are skipped, so an empty name never turns into a
            // used path.
            var usedBackgroundImages = matrixDb.GetScreenList().ToList().
                Where(x => !string.IsNullOrEmpty(x.BackgroundImage)).
                Select(x => x.BackgroundImage).ToList();
            FindUnusedFiles(FileSystem.LiveSystem.Backgrounds, usedBackgroundImages).ForEach(f => ArchiveFile(f, matrixDb));

            // Remove unused draw files from background objects directory
            var usedBackgroundObjects = matrixDb.GetScreenList().ToList().
                Select(x => $"screen{x.ScreenKey}.draw").ToList();
            // Each screen owns a draw file named from its key; for example, ScreenKey 12 gives
            // screen12.draw. Any other file in this directory is deleted, not archived.
            var backgroundObjects = FindUnusedFiles(FileSystem.LiveSystem.BackgroundObjects, usedBackgroundObjects);
            foreach (var backgroundObject in backgroundObjects)
            {
                FileSystem.DeleteFile(backgroundObject);
                DeleteFileRevision(backgroundObject, matrixDb);
            }

            // Find unused media files in document directory
            var usedDocs = matrixDb.GetDeviceLinkList().ToList().Where(link => (DeviceLinkType.DocumentLink == link.Type)).Select(link => link.FileName)
                .Concat(matrixDb.GetIconLinkList().ToList().Where(link => (IconLinkType.DocumentLink == link.Type)).Select(link => link.FileName))
                .Concat(matrixDb.GetChemicalList().ToList().Select(chemical => chemical.File))
                .Where(f => !string.IsNullOrWhiteSpace(f))
                .ToList();
            // A file whose name matches one in the default documents directory counts as used, so
            // shipped defaults are never archived.
            FindUnusedFiles(FileSystem.LiveSystem.Documents, usedDocs, FileSystem.Applications.DefaultDocuments).ForEach(f => ArchiveFile(f, matrixDb));

            // Find unused media files in video directory
            var usedVideos = matrixDb.GetDeviceLinkList().ToList().Where(link => link.Type == DeviceLinkType.VideoLink).Select(link => link.FileName)
                .Concat(matrixDb.GetIconLinkList().ToList().Where(link => (IconLinkType.VideoLink == link.Type)).Select(link => link.FileName))
                .Where(f => !string.IsNullOrWhiteSpace(f)).ToList();
            FindUnusedFiles(FileSystem.LiveSystem.Videos, usedVideos, FileSystem.Applications.DefaultVideos).ForEach(f => ArchiveFile(f, matrixDb));

            // Find unused media files in audio directory
            var usedAudio = matrixDb.GetDeviceLinkList().ToList().Where(link => (DeviceLinkType.AudioLink == link.Type)).Select(link => link.FileName)
                .Concat(matrixDb.GetIconLinkList().ToList().Where(link => (IconLinkType.AudioLink == link.Type)).Select(link => link.FileName))
                .Concat(matrixDb.GetStatusClassList().ToList().Select(status => status.SoundFile))
                .Where(f => !string.IsNullOrWhiteSpace(f))
                .ToList();
            FindUnusedFiles(FileSystem.LiveSystem.Audio, usedAudio, FileSystem.Applications.DefaultAudio).ForEach(f => ArchiveFile(f, matrixDb));

            // Find unused media files in image directory
            var usedImages = matrixDb.GetDeviceLinkList().ToList().Where(link => (DeviceLinkType.ImageLink == link.Type)).Select(link => link.FileName)
                .Concat(matrixDb.GetIconLinkList().ToList().Where(link => (IconLinkType.ImageLink == link.Type)).Select(link => link.FileName))
                .Concat(matrixDb.GetScreenLinkList().ToList().Select(link => link.FileName))
                .Where(f => !string.IsNullOrWhiteSpace(f)).ToList();
            FindUnusedFiles(FileSystem.LiveSystem.Images, usedImages, FileSystem.Applications.DefaultImages).ForEach(f => ArchiveFile(f, matrixDb));
        }

        private void ArchiveFile(string filePath, IMatrixDB matrixDb)
        {
            // The archive holds one file per file name. With no archived copy, the file is moved
            // in. With an existing copy, the live file replaces it only when their lengths differ
            // and the live file was created later; otherwise the live file is deleted. In every
            // case the file leaves the live directory.
            var archiveFilePath = FileSystem.LiveSystem.Archive.GetFilePath(FileSystem.GetFileName(filePath));
            if (!FileSystem.FileExists(archiveFilePath))
            {
                FileSystem.MoveFile(filePath, archiveFilePath);
            }
            else
            {
                var fileInfo = new FileInfo(filePath);
                var archiveFileInfo = new FileInfo(archiveFilePath);
                if (fileInfo.Length != archiveFileInfo.Length && fileInfo.CreationTimeUtc > archiveFileInfo.CreationTimeUtc)
                {
                    FileSystem.DeleteFile(archiveFilePath);
                    FileSystem.MoveFile(filePath, archiveFilePath);
                }
                else
                {
                    FileSystem.DeleteFile(filePath);
                }
            }
            DeleteFileRevision(filePath, matrixDb);
        }

        /// <summary>
        /// filePath must lie under LiveSystem.Directory. The relative form is taken by dropping
        /// that directory and the following separator; for example, root C:\Live and file
        /// C:\Live\Images\a.png give Images\a.png. Revisions stored with or without a leading
        /// separator both match.
        /// </summary>
        private void DeleteFileRevision(string filePath, IMatrixDB matrixDb)
        {
            // strip off full path from filepath to get backup filename form
            var relativePath = filePath.Substring(FileSystem.LiveSystem.Directory.Length + 1);
            foreach (var fr in FileRevisions.Where(fr => fr.FileName.In(relativePath, $"{Path.DirectorySeparatorChar}{relativePath}")))
            {
                // A local copy is needed because the delete call takes the revision by ref.
                var dbFileRevision = fr;
                matrixDb.DeleteFileRevision(ref dbFileRevision);
            }
        }

        /// <summary>
        /// Returns an empty set when the directory does not exist. Used names become full paths
        /// inside the directory, and default file names are mapped into that same directory so they
        /// count as used. Files are compared without regard to case.
        /// </summary>
        private static IEnumerable<string> FindUnusedFiles(FileSystemDirectory fileCollection, IEnumerable<string> usedFileNames, FileSystemDirectory defaultFileDirectory = null)
        {
            if (!Directory.Exists(fileCollection.Directory))
            {
                return new string[0];
            }

            var allUsedFilePaths = usedFileNames.Select(fileName => Matrix.Common.FileSystem.CombinePaths(fileCollection.Directory, fileName)).ToList();
            if (defaultFileDirectory != null && Directory.Exists(defaultFileDirectory.Directory))
            {
                allUsedFilePaths.AddRange(defaultFileDirectory.GetFiles(false).Select(f => Matrix.Common.FileSystem.CombinePaths(fileCollection.Directory, Path.GetFileName(f))));
            }
            // The result is materialised so callers can use List.ForEach, and so the set is fixed
            // before any files are moved or deleted.
            return fileCollection.GetFiles(false).Except(allUsedFilePaths, StringComparer.OrdinalIgnoreCase).ToList();
        }
    }
}
