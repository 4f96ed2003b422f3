using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Matrix.Common
{
    /// <summary>
    /// A folder of a system's files (backgrounds, icons, documents ...), whose files are named
    /// by their file name alone.
    /// </summary>
    public class FileSystemDirectory : IFileSystemDirectory
    {
        public FileSystemDirectory(string directory)
        {
            Directory = directory;
        }

        public string Directory { get; }

        public bool Exists => System.IO.Directory.Exists(Directory);

        public string GetFilePath(string fileName)
        {
            return Directory.CombinePaths(fileName);
        }

        /// <summary>
        /// The path of the file of that name in the folder, as GetFilePath.
        /// </summary>
        public string GetFile(string fileName) => GetFilePath(fileName);

        public bool Contains(string fileName)
        {
            return File.Exists(GetFilePath(fileName));
        }

        public IEnumerable<string> GetFiles(bool recursive)
        {
            return Exists
                ? System.IO.Directory.GetFiles(Directory, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                : Enumerable.Empty<string>();
        }

        /// <summary>
        /// Copies the file in under its own name.
        /// </summary>
        public void AddFile(string sourceFile, bool overwrite = false)
        {
            AddFile(sourceFile, Path.GetFileName(sourceFile), overwrite);
        }

        /// <summary>
        /// Copies the file in under the given name.
        /// </summary>
        public void AddFile(string sourceFile, string fileName, bool overwrite)
        {
            Create();
            File.Copy(sourceFile, GetFilePath(fileName), overwrite);
        }

        /// <summary>
        /// Copies in every file of the other folder (not its subfolders), replacing those of the same name.
        /// </summary>
        public void AddFiles(IFileSystemDirectory source)
        {
            foreach (var file in source.GetFiles(false))
                AddFile(file, true);
        }

        /// <summary>
        /// Copies the file in under its own name unless the folder already holds one of that name.
        /// </summary>
        public void AddIfMissing(string sourceFile)
        {
            if (!Contains(Path.GetFileName(sourceFile)))
                AddFile(sourceFile);
        }

        /// <summary>
        /// The path of the file of that name, or, when the folder holds one already, of the first
        /// free "name (n).ext".
        /// </summary>
        public string GetUniqueFilePath(string fileName)
        {
            var path = GetFilePath(fileName);
            for (int n = 1; File.Exists(path); n++)
                path = GetFilePath($"{Path.GetFileNameWithoutExtension(fileName)} ({n}){Path.GetExtension(fileName)}");
            return path;
        }

        public void Create()
        {
            System.IO.Directory.CreateDirectory(Directory);
        }
    }
}
