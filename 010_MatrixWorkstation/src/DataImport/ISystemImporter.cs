namespace Matrix.Workstation.DataImport
{
    /// <summary>
    /// Brings a system from one source into the live system.
    /// </summary>
    internal interface ISystemImporter
    {
        /// <summary>
        /// Reports the import's course; false when it failed.
        /// </summary>
        bool Import(IImportStatusReporter importStatusReporter);
    }
}
