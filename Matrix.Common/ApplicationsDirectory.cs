namespace Matrix.Common
{
    /// <summary>
    /// The installed programs, one folder each, and the templates and maps they share.
    /// </summary>
    public sealed class ApplicationsDirectory
    {
        public ApplicationsDirectory(string directory)
        {
            Directory = directory;
        }

        public string Directory { get; }
    }
}
