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

        /// <summary>The rank among events: the lowest number comes first.</summary>
        uint Priority { get; }

        /// <summary>The panel's event counter, which wraps around (EventHelper.CompareSequences).</summary>
        uint SequenceNumber { get; }

        DateTime ReceivedTime { get; }

        /// <summary>The card of an access event: its number (0 for none), facility code and time.</summary>
        DateTime CardTime { get; }

        int CardNumber { get; }

        string CardFacilityCode { get; }

        double AnalogValue { get; }

        string AnalogUnit { get; }

        /// <summary>The device's description as the panel gives it.</summary>
        string DeviceDescription { get; }

        string EventDescription { get; }

        string ActionDescription { get; }

        /// <summary>The gateway that reported the event.</summary>
        IGateway Gateway { get; }

        /// <summary>The panel's state of the event (EvntPlEnumState as a number).</summary>
        int StateId { get; }

        bool IsDeleted { get; }

        /// <summary>The status is the activation of a point (a monitored input, a control output, an
        /// addressable input, a zone), whatever the event's state.</summary>
        bool IsActive { get; }

        /// <summary>The panel reported it before the workstation connected.</summary>
        bool IsExistingEvent { get; }

        bool IsReliable { get; }

        bool IsClientAcknowledged { get; }

        bool IsNodeAcknowledged { get; }

        bool IsMonitored { get; }

        bool IsTestMonitored { get; }

        bool IsBackground { get; }

        bool IsSilence { get; }

        bool IsAdvise { get; }

        bool IsArmDisarm { get; }

        bool IsWalkTest { get; }

        /// <summary>An off-normal mass notification alarm (high or low).</summary>
        bool IsMassNotificationAlarm { get; }

        /// <summary>Whether the main (new and acknowledged) event lists show the event: a monitored
        /// event that none of the separate lists (background, advise, armed/disarmed, walk test,
        /// test monitoring) takes.</summary>
        bool IsInMainEventList { get; }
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

        public uint Priority { get; set; }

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

        public IGateway Gateway { get; set; }

        public int StateId { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsActive => StatusId == Common.Db.Status.PointActive || StatusId == Common.Db.Status.ControlPointOn ||
            StatusId == Common.Db.Status.AddressableInputOn || StatusId == Common.Db.Status.ZoneOn;

        public bool IsExistingEvent { get; set; }

        /// <summary>The client's own node reported it; a critical (network class) message.</summary>
        public bool IsClientEvent { get; set; }

        public bool IsNetworkClassEvent { get; set; }

        public bool IsReliable { get; set; } = true;

        public bool IsClientAcknowledged { get; set; }

        public bool IsNodeAcknowledged { get; set; }

        public bool IsMonitored { get; set; } = true;

        public bool IsTestMonitored { get; set; }

        public bool IsBackground { get; set; }

        public bool IsSilence { get; set; }

        public bool IsAdvise { get; set; }

        public bool IsArmDisarm { get; set; }

        public bool IsWalkTest { get; set; }

        public bool IsMassNotificationAlarm => IsOffnormal && (StatusId == Db.Status.MassNotificationAlarmHigh || StatusId == Db.Status.MassNotificationAlarmLow);

        public bool IsInMainEventList => IsMonitored && !IsBackground && !IsAdvise && !IsArmDisarm && !IsWalkTest && !IsTestMonitored;

        /// <summary>The key of an event: one event per device and status.</summary>
        public static string GetKey(string deviceKey, int statusId) => $"{deviceKey}|{statusId}";
    }
}
