namespace Matrix.Common
{
    /// <summary>
    /// After a system is imported into the configuration system, keeps the workstation from taking
    /// that copy in as an update: it clears the update mark of the system data file.
    /// </summary>
    public sealed class ConfigurationImportDisabler
    {
        public void Run(IMatrixFileSystem fileSystem)
        {
            new SystemDataFile(fileSystem.LiveData.SystemDataFile).WriteLastUpdate(null);
        }
    }
}
