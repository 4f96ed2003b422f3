using System;

namespace Matrix.Workstation
{
    /// <summary>
    /// An event of a device as the workstation keeps it: its status, and whether it is off-normal.
    /// </summary>
    public interface IEvent
    {
        string Key { get; }

        IDevice Device { get; }

        INode Node { get; }

        INetwork Network { get; }

        int StatusId { get; }

        /// <summary>The translated status name.</summary>
        string Status { get; }

        StatusClass StatusClass { get; }

        bool IsOffnormal { get; }

        DateTime Time { get; }
    }

    public sealed class Event : IEvent
    {
        public Event(Device device, int statusId)
        {
            Device = device;
            StatusId = statusId;
            Key = GetKey(device.Key, statusId);
        }

        public string Key { get; }

        public IDevice Device { get; }

        public INode Node => Device.Node;

        public INetwork Network => Device.Node.Network;

        public int StatusId { get; }

        public string Status { get; set; }

        public StatusClass StatusClass { get; set; }

        public bool IsOffnormal { get; set; }

        public DateTime Time { get; set; }

        /// <summary>The key of an event: one event per device and status.</summary>
        public static string GetKey(string deviceKey, int statusId) => $"{deviceKey}|{statusId}";
    }
}
