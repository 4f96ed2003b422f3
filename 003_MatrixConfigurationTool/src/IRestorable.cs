namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Represents a digital object which can be restored (for example by being added to the global restore collection).
    /// </summary>
    internal interface IRestorable
    {
        /// <summary>
        /// Gets or sets the restore Id.
        /// </summary>
        int? RestoreId { get; set; }
    }
}
