using System.Globalization;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    /// <summary>
    /// The options of a system that are kept beside its database, one key=value line each.
    /// </summary>
    public sealed class MatrixData
    {
        public string SystemDescription { get; set; }

        public SystemModeEnum SystemMode { get; set; }

        /// <summary>
        /// The time server that the panels are synchronised with.
        /// </summary>
        public string SntpIP { get; set; }

        /// <summary>
        /// Win32 colour values (0x00BBGGRR).
        /// </summary>
        public int FloorplanBackgroundColor { get; set; }

        public int FloorplanForegroundColor { get; set; }
    }

    public sealed class MatrixDataFile
    {
        public MatrixDataFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        /// <summary>
        /// A missing file or key reads as the default value.
        /// </summary>
        public MatrixData Read()
        {
            using (var file = new KeyValueFile(FileName))
            {
                return new MatrixData
                {
                    SystemDescription = file.Get("SystemDescription", string.Empty),
                    SystemMode = (SystemModeEnum)GetInt(file, "SystemMode", (int)SystemModeEnum.Auto),
                    SntpIP = file.Get("SntpIP", string.Empty),
                    FloorplanBackgroundColor = GetInt(file, "FloorplanBackgroundColor", 0xFFFFFF),
                    FloorplanForegroundColor = GetInt(file, "FloorplanForegroundColor", 0)
                };
            }
        }

        public void Write(MatrixData data)
        {
            using (var file = new KeyValueFile(FileName))
            {
                file.Set("SystemDescription", data.SystemDescription);
                file.Set("SystemMode", ((int)data.SystemMode).ToString(CultureInfo.InvariantCulture));
                file.Set("SntpIP", data.SntpIP);
                file.Set("FloorplanBackgroundColor", data.FloorplanBackgroundColor.ToString(CultureInfo.InvariantCulture));
                file.Set("FloorplanForegroundColor", data.FloorplanForegroundColor.ToString(CultureInfo.InvariantCulture));
                file.Save();
            }
        }

        private static int GetInt(KeyValueFile file, string key, int defaultValue)
        {
            return int.TryParse(file.Get(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }
    }
}
