namespace Matrix.Common
{
    /// <summary>
    /// The live data folder, which holds the systems of this PC, each in a folder of its own.
    /// </summary>
    public sealed class LiveDataDirectory
    {
        public LiveDataDirectory(string directory)
        {
            Directory = directory;
        }

        public string Directory { get; }

        public string GetDirectoryPath(string name)
        {
            return Directory.CombinePaths(name);
        }

        public bool ContainsDirectory(string name)
        {
            return System.IO.Directory.Exists(GetDirectoryPath(name));
        }
    }
}
