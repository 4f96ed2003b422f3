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

        /// <summary>The status class of the off-normal state, whatever the event's state.</summary>
        StatusClass OffnormalStatusClass { get; }

        /// <summary>The panel's sequence number of the event.</summary>
        uint SequenceNumber { get; }

        DateTime ReceivedTime { get; }

        DateTime CardTime { get; }

        int CardNumber { get; }

        string CardFacilityCode { get; }

        double AnalogValue { get; }

        string AnalogUnit { get; }

        /// <summary>The device's description as the panel gives it.</summary>
        string DeviceDescription { get; }

        string EventDescription { get; }

        string ActionDescription { get; }

        bool IsDeleted { get; }

        /// <summary>The panel reported it before the workstation connected.</summary>
        bool IsExistingEvent { get; }

        bool IsReliable { get; }

        bool IsClientAcknowledged { get; }

        bool IsNodeAcknowledged { get; }

        bool IsMonitored { get; }

        bool IsTestMonitored { get; }

        bool IsBackground { get; }

        bool IsAdvise { get; }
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

        public StatusClass OffnormalStatusClass { get; set; }

        public uint SequenceNumber { get; set; }

        public DateTime ReceivedTime { get; set; }

        public DateTime CardTime { get; set; }

        public int CardNumber { get; set; }

        public string CardFacilityCode { get; set; }

        public double AnalogValue { get; set; }

        public string AnalogUnit { get; set; }

        public string DeviceDescription { get; set; }

        public string EventDescription { get; set; }

        public string ActionDescription { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsExistingEvent { get; set; }

        public bool IsReliable { get; set; }

        public bool IsClientAcknowledged { get; set; }

        public bool IsNodeAcknowledged { get; set; }

        public bool IsMonitored { get; set; }

        public bool IsTestMonitored { get; set; }

        public bool IsBackground { get; set; }

        public bool IsAdvise { get; set; }

        /// <summary>The key of an event: one event per device and status.</summary>
        public static string GetKey(string deviceKey, int statusId) => $"{deviceKey}|{statusId}";
    }
}
