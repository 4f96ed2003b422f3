using System;
using System.Globalization;

namespace Matrix.Common
{
    /// <summary>What the PC monitor keeps: the time of the configuration that was last imported.</summary>
    public sealed class PCMonitorData
    {
        public DateTime? LastUpdate { get; set; }
    }

    public interface IPCMonitorDataFile
    {
        PCMonitorData Read();
    }

    /// <summary>The PC monitor's file (PCMonitor.dat), one key=value line each.</summary>
    public sealed class PCMonitorDataFile : IPCMonitorDataFile
    {
        public PCMonitorDataFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        /// <summary>A missing file or key reads as null.</summary>
        public PCMonitorData Read()
        {
            using (var file = new KeyValueFile(FileName))
            {
                return new PCMonitorData
                {
                    LastUpdate = DateTime.TryParse(file.Get("LastUpdate", null), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var time) ? time : (DateTime?)null
                };
            }
        }
    }
}
