using System;
using Matrix.Common.Db;

namespace Matrix.Workstation.History.Database
{
    /// <summary>
    /// The records of one device in the history: how many there are and the time of the latest.
    /// </summary>
    internal sealed class DeviceHistory
    {
        public DeviceHistory(int eventCount, DateTime? mostRecentEvent)
        {
            EventCount = eventCount;
            MostRecentEvent = mostRecentEvent;
        }

        public int EventCount { get; }

        /// <summary>Null when the device has no record.</summary>
        public DateTime? MostRecentEvent { get; }
    }

    internal static class DeviceHistoryExtensions
    {
        /// <summary>The device's records, timed by the field (TimeLocal ...).</summary>
        public static DeviceHistory GetDeviceHistory(this HistoryDB historyDb, int networkNumber, string nodeAddress, string deviceAddress, string timeField)
        {
            var (count, mostRecent) = historyDb.GetDeviceRecordStatistics(networkNumber, nodeAddress, deviceAddress, timeField);
            return new DeviceHistory(count, mostRecent);
        }
    }
}
