namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Represents the possible overwrite dialog results.
    /// </summary>
    public enum OverwriteDialogResult
    {
        /// <summary>
        /// Overwrite original.
        /// </summary>
        Overwrite,

        /// <summary>
        /// Keep both - create a copy.
        /// </summary>
        KeepBoth,

        /// <summary>
        /// Cancel.
        /// </summary>
        Cancel
    }
}
