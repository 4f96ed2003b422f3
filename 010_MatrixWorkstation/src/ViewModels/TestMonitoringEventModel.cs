/*
 * Wraps one monitoring event as a read-only row for an events pane. The node and device labels use
 * the description when the workstation label format asks for it and a description exists, and the
 * address otherwise. Most text fields are turned from null into empty strings before binding. The
 * context menu is built lazily from the stored factory, and IsVisible raises change notifications
 * so the owning pane can hide rows without rebuilding them.
 */
using Matrix.Common;
using Prism.Mvvm;
using System;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class TestMonitoringEventModel : BindableBase
    {
        private IDeviceContextMenuViewModel _context;
        private bool _isVisible = true;

        public TestMonitoringEventModel(IEvent e, WorkstationData workstationData, DeviceContextMenuViewModelFactory contextMenuFactory, TestMonitoringEventsPaneViewModel owner)
        {
            // For example, with NodeLabel set to Description and the node described as "Lobby",
            // Node shows "Lobby"; an empty description falls back to the address.
            var address = e.Node.Address;
            if (workstationData.DeviceLabelFormat.NodeLabel == NodeDisplay.Description && !string.IsNullOrEmpty(e.Node.Description))
            {
                address = e.Node.Description;
            }

            var deviceAddress = e.Device.Address;
            if (workstationData.DeviceLabelFormat.DeviceLabel == DeviceDisplay.Description && !string.IsNullOrEmpty(e.Device.Description))
            {
                deviceAddress = e.Device.Description;
            }

            Id = e.SequenceNumber;
            Time = e.Time;
            DeviceType = e.Device.DeviceType.Description.Translate(e.Device.DeviceType.NumDescription) ?? string.Empty;
            Network = e.Network.Name ?? string.Empty;
            // Always the raw device description, whatever label format Device uses.
            Description = e.Device.Description ?? string.Empty;
            Node = address ?? string.Empty;
            Device = deviceAddress ?? string.Empty;
            Status = e.GetDetailedEventStatus() ?? string.Empty;
            Key = e.Key;
            Event = e;
            ContextMenuFactory = contextMenuFactory;
            Owner = owner;
        }

        public uint Id { get; }

        public DateTime Time { get; }

        public string Node { get; }

        public string DeviceType { get; }

        public string Network { get; }

        public string Device { get; }

        public string Status { get; }

        public string Description { get; }

        public string Key { get; }

        public IDevice EventDevice { get; }

        private TestMonitoringEventsPaneViewModel Owner { get; }

        internal IEvent Event { get; }

        private DeviceContextMenuViewModelFactory ContextMenuFactory { get; }

        /// <summary>
        /// Built on first read and cached in _context, so the factory runs at most once per row.
        /// </summary>
        public IDeviceContextMenuViewModel Context =>
           _context ?? (_context = new TestMonitoringContextMenu(ContextMenuFactory.Create(Event.Device, Event, null)));

        /// <summary>
        /// Starts true, so new rows are shown until the pane hides them.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }
    }
}
