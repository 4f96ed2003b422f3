using System.Collections.Generic;
using System.Linq;
using Matrix.Common.Db;

namespace Matrix.Workstation.Client
{
    /// <summary>
    /// A cache of representing local events to be reported to the instance of the client using this class.
    /// </summary>
    internal sealed class ClientLocalEventCache
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientLocalEventCache"/> class.
        /// </summary>
        /// <param name="client">The ClientTransport object that communicates this client instance with Matrix.</param>
        public ClientLocalEventCache(ClientTransport client)
        {
            Client = client;
        }

        /// <summary>
        /// Gets the ClientTransport object that communicates this client instance with Matrix.
        /// </summary>
        public ClientTransport Client { get; }

        private List<ClientLocalEvent> Cache { get; } = new List<ClientLocalEvent>();

        /// <summary>
        /// Adds a local event to the cache.
        /// </summary>
        /// <param name="e">An instance of a <see cref="ClientLocalEvent"/> object representing a unique local event to add to the cache.</param>
        public void Add(ClientLocalEvent e)
        {
            // Cache is locked here, as in every other method that reads or changes it.
            lock (Cache)
            {
                // A non-advisory event replaces any cached event for the same device and status;
                // advisory events never remove entries.
                if (e.Status != Status.Advise)
                {
                    Cache.RemoveAll(existing => existing.Device == e.Device && existing.Status == e.Status);
                }

                // Only latching events stay cached; any event is still sent once below.
                if (e.IsLatching)
                {
                    Cache.Add(e);
                }
            }

            // Sent outside the lock so the transport call does not hold up other cache users.
            SendEventToClient(e);
        }

        /// <summary>
        /// This method works same as Add method but it will not send events to the server. 
        /// 
        /// Only add local events to client local event cache.
        /// </summary>
        /// <param name="e">An instance of a <see cref="ClientLocalEvent"/> object representing a unique local event to add to the cache.</param>
        public void AddLocalEvents(ClientLocalEvent e)
        {
            // Entries are unique by description only; a second event with an existing description
            // is dropped, and nothing is sent.
            lock (Cache)
            {
                if (!Cache.Exists(c => c.Description == e.Description))
                {
                    Cache.Add(e);
                }
            }
        }

        /// <summary>
        /// Determines if a <see cref="ClientLocalEvent"/> exists in the cache.
        /// </summary>
        /// <param name="device">The device name associated with the <see cref="ClientLocalEvent"/> to find.</param>
        /// <param name="description">The description associated with the <see cref="ClientLocalEvent"/> to find.</param>
        /// <returns>True if a match by device and description is found, otherwise false.</returns>
        public bool IsEventExistInCache(string device, string description)
        {
            lock (Cache)
            {
                return Cache.Any(e => e.Device == device && e.Description == description);
            }
        }

        /// <summary>
        /// Determines if a <see cref="ClientLocalEvent"/> exists in the cache.
        /// </summary>
        /// <param name="device">The device name associated with the <see cref="ClientLocalEvent"/> to find.</param>
        /// <param name="deviceDescription">The description associated with the device.</param>
        /// <param name="eventDescription">The description associated with the <see cref="ClientLocalEvent"/> to find.</param>
        /// <returns>True if a match by device and description is found, otherwise false.</returns>
        public bool IsEventExistInCache(string device, string deviceDescription, string eventDescription)
        {
            // Matches on device and event description; deviceDescription is not used in the
            // comparison.
            lock (this.Cache)
            {
                return this.Cache.Any(e => e.Device == device && e.EventDescription == eventDescription);
            }
        }

        /// <summary>
        /// Clear the matched item in local event cache.
        /// </summary>
        /// <param name="description"></param>
        public void ClearLocalEventCache(string description)
        {
            lock (Cache)
            {
                // Removes only the first match, but AddLocalEvents keeps descriptions unique.
                var localEvent = Cache.FirstOrDefault(c => c.Description == description);
                if (localEvent != null)
                {
                    Cache.Remove(localEvent);
                }
            }
        }

        /// <summary>
        /// Reports all events in the cache to the <see cref="ClientTransport"/> object of this instance. If the event is not latching
        /// or when an acknowledgement occurs, the event is removed from the local cache.
        /// </summary>
        public void ReportEventsToClient()
        {
            // Snapshot is taken under the lock and sent after it, so the transport is never called
            // with the lock held.
            var eventsToReport = new List<ClientLocalEvent>();
            lock (Cache)
            {
                eventsToReport = Cache.ToList();
                // Non-latching entries are reported this one time and then dropped; latching ones
                // are reported on every call.
                Cache.RemoveAll(e => !e.IsLatching);
            }

            eventsToReport.ForEach(SendEventToClient);
        }

        /// <summary>
        /// Sends a locally generated point event to this instance's client transport object.
        /// </summary>
        /// <param name="e">An instance of a <see cref="ClientLocalEvent"/> object representing the local event to send.</param>
        private void SendEventToClient(ClientLocalEvent e)
        {
            Client.SendEvent(e.Device, e.DeviceType, e.Status, e.State, e.Description, e.EventDescription, e.ActionDescription);
        }
    }

    /// <summary>
    /// Represents an event generated locally to an instance of the client that is reported to gateway server.
    /// </summary>
    internal sealed class ClientLocalEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientLocalEvent"/> class.
        /// </summary>
        /// <param name="device">The name of the device associated with the event.</param>
        /// <param name="deviceType">The device type.</param>
        /// <param name="status">The status number of the point that generated the event.</param>
        /// <param name="state">A <see cref="Common.Interop.LdcSharedKernel.EvntPlEnumState"/> representing the state of the event.</param>
        /// <param name="description">A description of the event.</param>
        /// <param name="eventDescription">An additional description of the event.</param>
        /// <param name="actionDescription">An additional description of the action.</param>
        public ClientLocalEvent(string device, int deviceType, int status, Common.Interop.LdcSharedKernel.EvntPlEnumState state, string description, string eventDescription, string actionDescription = "")
        {
            Device = device;
            DeviceType = deviceType;
            Status = status;
            State = state;
            Description = description;
            EventDescription = eventDescription;
            ActionDescription = actionDescription;
        }

        /// <summary>
        /// Gets the name of the device associated with the event.
        /// </summary>
        public string Device { get; }

        public int DeviceType { get; }

        public string Description { get; }

        public string EventDescription { get; }

        public string ActionDescription { get; }

        /// <summary>
        /// Gets the status number of the point that generated the event.
        /// </summary>
        public int Status { get; }

        /// <summary>
        /// Gets a <see cref="Common.Interop.LdcSharedKernel.EvntPlEnumState"/> representing the state of the event.
        /// </summary>
        public Common.Interop.LdcSharedKernel.EvntPlEnumState State { get; }

        /// <summary>
        /// Gets a value indicating whether or not the event triggers an acknowledgement.
        /// </summary>
        public bool IsLatching => State >= Common.Interop.LdcSharedKernel.EvntPlEnumState.kEvntPlAckedOffNorm && Status != Common.Db.Status.Advise;
    }
}
