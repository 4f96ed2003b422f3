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

        string CreatePath(string directory, string name);

        ISystemDirectory GetSystemDirectory(string directory);

        bool FileExists(string file);

        string GetDirectoryName(string path);

        string GetFileNameWithoutExtension(string path);

        void CopyFile(string source, string destination, bool overwrite = false);
    }
}
