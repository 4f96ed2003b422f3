namespace Matrix.Common
{
    /// <summary>
    /// A data folder laid out as the live data folder: its system in System\ beside other files;
    /// a backup is one.
    /// </summary>
    public interface IDataDirectory
    {
        string Directory { get; }

        ISystemDirectory LiveSystem { get; }

        string GetFilePath(string fileName);
    }
}
