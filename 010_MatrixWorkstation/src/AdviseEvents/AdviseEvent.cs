/*
 * Holds one advise event: a description, a device address, a network name, a time stamp and a flag
 * for locally raised events. All public constructors feed the private one, which uses the current
 * local time when no time is given. Events copied from an IEvent are the only ones marked
 * non-local.
 */
using System;
using Matrix.Common;

namespace Matrix.Workstation.AdviseEvents
{
    internal sealed class AdviseEvent
    {
        private AdviseEvent(string description, int networkId, string networkName, string node, string device,
            DateTime? time, bool isLocal)
        {
            Device = new DeviceAddress(networkId, node, device);
            NetworkName = networkName;
            Description = description;
            DateTime = time ?? System.DateTime.Now;
            IsLocalOnly = isLocal;
        }

        /// <summary>
        /// Events built here are put under network 1 and a translated workstation node, and count
        /// as local.
        /// </summary>
        public AdviseEvent(string description, string device, DateTime? time = null)
            : this(description, 1, "Network".Translate(), "Workstation".Translate(), device, time, true)
        {
        }

        /// <summary>
        /// The device is null here, so the event names only a network and a node.
        /// </summary>
        public AdviseEvent(string description, int networkId, string networkName, string node)
            : this(description, networkId, networkName, node, null, null,
                true)
        {
        }

        public AdviseEvent(IEvent e)
            : this(e.EventDescription, e.Network.Address, e.Network.Name, e.Node.Address, e.Device.Address,
                e.ReceivedTime, false)
        {
        }

        public DeviceAddress Device { get; }

        public string Description { get; }

        public string NetworkName { get; }

        public DateTime DateTime { get; }

        public bool IsLocalOnly { get; }
    }
}
