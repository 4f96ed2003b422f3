namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Determines how the system file should be imported.
    /// </summary>
    internal enum DataImportType
    {
        /// <summary>
        /// Import the system file normally.
        /// </summary>
        System,

        /// <summary>
        /// Import the system file as a local file.
        /// </summary>
        Local,

        /// <summary>
        /// Import the system file as a remote file.
        /// </summary>
        Remote
    }
}
