/*
 * Read-only grid row for one walk-test event, flattening the event into display values when it is
 * built. Only IsVisible changes afterwards: the pane's filters toggle it, and it raises change
 * notification.
 */
using System;
using Matrix.Common;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class WalkTestEventViewModel : Prism.Mvvm.BindableBase
    {
        private bool _isVisible = true;

        public WalkTestEventViewModel(IEvent e, WorkstationData workstationData)
        {
            string nodeAddress = e.Node.Address;
            // The description replaces the address only when the label format asks for it and one
            // exists, so a node with an empty description still shows its address.
            if (workstationData.DeviceLabelFormat.NodeLabel == NodeDisplay.Description && !string.IsNullOrEmpty(e.Node.Description))
            {
                nodeAddress = e.Node.Description;
            }

            string deviceAddress = e.Device.Address;
            if (workstationData.DeviceLabelFormat.DeviceLabel == DeviceDisplay.Description && !string.IsNullOrEmpty(e.Device.Description))
            {
                deviceAddress = e.Device.Description;
            }

            this.Id = e.SequenceNumber;
            this.Time = e.Time;

            // Each null text field is replaced with an empty string, so every string column of the
            // row holds a non-null value.
            this.DeviceType = e.Device.DeviceType.Description.Translate(e.Device.DeviceType.NumDescription) ?? string.Empty;
            this.Network = e.Network.Name ?? string.Empty;
            this.Description = e.Device.Description ?? string.Empty;

            this.Node = nodeAddress ?? string.Empty;
            this.Device = deviceAddress ?? string.Empty;
            this.Status = e.Status ?? string.Empty;
        }

        public uint Id { get; }

        public DateTime Time { get; }

        public string Node { get; }

        public string DeviceType { get; }

        public string Network { get; }

        public string Device { get; }

        public string Status { get; }

        public string Description { get; }

        public bool IsVisible
        {
            get => this._isVisible;
            set => this.SetProperty(ref this._isVisible, value);
        }
    }
}
