using System.IO;

namespace Matrix.Common
{
    /// <summary>
    /// A folder of a system's files (backgrounds, icons, documents ...), whose files are named
    /// by their file name alone.
    /// </summary>
    public sealed class FileSystemDirectory
    {
        public FileSystemDirectory(string directory)
        {
            Directory = directory;
        }

        public string Directory { get; }

        public string GetFilePath(string fileName)
        {
            return Directory.CombinePaths(fileName);
        }

        public bool Contains(string fileName)
        {
            return File.Exists(GetFilePath(fileName));
        }

        /// <summary>
        /// Copies the file in under its own name.
        /// </summary>
        public void AddFile(string sourceFile, bool overwrite = false)
        {
            Create();
            File.Copy(sourceFile, GetFilePath(Path.GetFileName(sourceFile)), overwrite);
        }

        public void Create()
        {
            System.IO.Directory.CreateDirectory(Directory);
        }
    }
}
