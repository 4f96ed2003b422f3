namespace Matrix.Common
{
    /// <summary>
    /// The Configuration Tool's own settings, kept in the live data folder. It holds no value yet:
    /// each comes with the screen of the tool that uses it.
    /// </summary>
    public sealed class ConfigurationData
    {
    }

    public sealed class ConfigurationDataFile
    {
        public ConfigurationDataFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        public ConfigurationData Read()
        {
            return new ConfigurationData();
        }

        public void Write(ConfigurationData data)
        {
            using (var file = new KeyValueFile(FileName))
                file.Save();
        }
    }
}
