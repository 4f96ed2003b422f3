/*
 * Exposes one advise event as flat, read-only properties for binding in the events list. The node
 * and device names are read from the event's device address.
 */
using System;

namespace Matrix.Workstation.AdviseEvents
{
    internal sealed class AdviseEventViewModel
    {
        public AdviseEventViewModel(AdviseEvent model)
        {
            Model = model;
        }

        private AdviseEvent Model { get; }

        public string Network => Model.NetworkName;

        public string Node => Model.Device.Node;

        public string Device => Model.Device.Device;

        public string Description => Model.Description;

        public DateTime DateTime => Model.DateTime;
    }
}
