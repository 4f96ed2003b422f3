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

        ISystemDirectory LiveSystem { get; }

        ISystemDirectory ConfigurationSystem { get; }

        /// <summary>The directory joined with the names in order.</summary>
        string CreatePath(string directory, params string[] names);

        ISystemDirectory GetSystemDirectory(string directory);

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
    }
}
