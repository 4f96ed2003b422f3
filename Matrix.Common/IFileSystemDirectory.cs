using System.Collections.Generic;

namespace Matrix.Common
{
    /// <summary>
    /// A folder of files that are looked up and added by their file name.
    /// </summary>
    public interface IFileSystemDirectory
    {
        string Directory { get; }

        bool Exists { get; }

        string GetFilePath(string fileName);

        bool Contains(string fileName);

        /// <summary>
        /// The full paths of the files in the folder, and in its subfolders when recursive; none
        /// when the folder does not exist.
        /// </summary>
        IEnumerable<string> GetFiles(bool recursive);

        void AddFile(string sourceFile, bool overwrite = false);

        void AddFile(string sourceFile, string fileName, bool overwrite);
    }
}
