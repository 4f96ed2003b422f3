namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Represents something that has a file-system-like path to it.
    /// </summary>
    internal interface IFile
    {
        /// <summary>
        /// Gets the path to this file.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Gets the file name of this file.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Verifies that the file exists and throws a user-friendly file not found exception if it does not.
        /// </summary>
        void VerifyExistence();
    }
}
