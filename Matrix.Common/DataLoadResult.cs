namespace Matrix.Common
{
    /// <summary>
    /// How loading or importing a system ended.
    /// </summary>
    public enum DataLoadResult
    {
        Loaded,
        Failed,

        /// <summary>
        /// The system's database is of a version that the program does not take.
        /// </summary>
        VersionError
    }
}
