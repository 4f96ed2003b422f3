using System.Collections.Generic;

namespace Matrix.Workstation
{
    /// <summary>
    /// Indicates that an event update was raised in the system.
    /// </summary>
    internal sealed class EventUpdateEvent
    {
        /// <summary>
        /// Published for each event update; NfnMassNotificationService recomputes its state on each
        /// one.
        /// </summary>
        public EventUpdateEvent(IEvent @event)
        {
            Event = @event;
        }

        public IEvent Event { get; }
    }

    /// <summary>
    /// Indicates that one or more matrix events have been received for a monitoring profile.
    /// </summary>
    internal sealed class EventMonitoringUpdateEvent
    {
        /// <summary>
        /// Events is kept as given and not copied, so a lazy sequence is evaluated by each reader.
        /// </summary>
        public EventMonitoringUpdateEvent(MonitoringProfile monitoringProfile, IEnumerable<IEvent> events)
        {
            MonitoringProfile = monitoringProfile;
            Events = events;
        }

        /// <summary>
        /// Returns the monitoring profile.
        /// </summary>
        public MonitoringProfile MonitoringProfile { get; }
        
        /// <summary>
        /// Returns events for <see cref="MonitoringProfile"/>.
        /// </summary>
        public IEnumerable<IEvent> Events { get; }
    }

    /// <summary>
    /// Indicates that the list of profiles for test monitoring has changed.
    /// </summary>
    internal sealed class TestMonitoringProfileUpdateEvent
    {
        /// <summary>
        /// The default false means the profile list changed without a full clear.
        /// </summary>
        public TestMonitoringProfileUpdateEvent(bool isClearAll = false)
        {
            IsClearAll = isClearAll;
        }

        /// <summary>
        /// Returns whether to clear all profiles.
        /// </summary>
        public bool IsClearAll { get; set; }
    }
}
