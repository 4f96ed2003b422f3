namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// Defines an interface for objects that can track whether they are dirty.
    /// </summary>
    internal interface IDirtyTracker
    {
        /// <summary>
        /// True when the object holds changes not yet saved.
        /// </summary>
        bool IsDirty { get; }
    }
}
