using System.Globalization;

namespace Matrix.Common
{
    /// <summary>
    /// The Configuration Tool's own settings, kept in the live data folder; each came with the
    /// screen of the tool that uses it.
    /// </summary>
    public sealed class ConfigurationData
    {
        /// <summary>The size of an icon that a point dragged onto the floor plan gets.</summary>
        public double DragDropSize { get; set; } = 32;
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
            var data = new ConfigurationData();
            using (var file = new KeyValueFile(FileName))
            {
                if (double.TryParse(file.Get(nameof(data.DragDropSize), null), NumberStyles.Float, CultureInfo.InvariantCulture, out var size))
                    data.DragDropSize = size;
            }
            return data;
        }

        public void Write(ConfigurationData data)
        {
            using (var file = new KeyValueFile(FileName))
            {
                file.Set(nameof(data.DragDropSize), data.DragDropSize.ToString(CultureInfo.InvariantCulture));
                file.Save();
            }
        }
    }
}
