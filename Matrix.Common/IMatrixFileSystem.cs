using System.Collections.Generic;
using System.IO;

namespace Matrix.Common
{
    /// <summary>
    /// The folders and files of the suite's installation and data, as the programs use them.
    /// </summary>
    public interface IMatrixFileSystem
    {
        ApplicationsDirectory Applications { get; }

        LiveDataDirectory LiveData { get; }

        PcDirectory Pc { get; }

        /// <summary>The suite's installation.</summary>
        MatrixDirectory Matrix { get; }

        ISystemDirectory LiveSystem { get; }

        ISystemDirectory ConfigurationSystem { get; }

        /// <summary>The directory joined with the names in order.</summary>
        string CreatePath(string directory, params string[] names);

        ISystemDirectory GetSystemDirectory(string directory);

        /// <summary>A folder laid out as the live data folder (a backup).</summary>
        IDataDirectory GetDataDirectory(string directory);

        /// <summary>The system whose database this is: the folder that holds the file.</summary>
        ISystemDirectory FromMatrixDbFile(string matrixDbFile);

        bool FileExists(string file);

        string GetDirectoryName(string path);

        string GetFileName(string path);

        string GetFileNameWithoutExtension(string path);

        void CopyFile(string source, string destination, bool overwrite = false);

        /// <summary>Deletes the file; one that does not exist is no error.</summary>
        void DeleteFile(string file);

        void MoveFile(string source, string destination);

        void SetAttributes(string file, FileAttributes attributes);

        /// <summary>The files that match the pattern, in the subfolders too when recursive.</summary>
        IEnumerable<string> GetFiles(string directory, string searchPattern, bool recursive);

        /// <summary>Creates or empties the file, and opens it to write.</summary>
        Stream Create(string file);

        void WriteText(string file, string text);

        void CreateDirectory(string directory);

        /// <summary>Deletes the folder with all it holds; one that does not exist is no error.</summary>
        void DeleteDirectory(string directory);
    }
}
