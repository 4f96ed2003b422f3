/*
 * View model for one row in an events pane, built from an IEvent. The constructor copies
 * everything the row shows out of the event. After that, only IsSelected, DeviceDisplay and
 * HasControl raise change notifications, and the owning pane updates those three. Two commands
 * publish aggregator events for the row's device. One asks for floorplan focus. The other asks for
 * a device info popup, passing the row's on-screen rectangle.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Matrix.Common;
using Matrix.Common.Ui;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    sealed class EventsPaneEventViewModel : BindableBase
    {
        private bool _isSelected;
        private bool _hasControl;
        private string _deviceDisplay;

        /// <summary>
        /// deviceDisplay arrives already formatted, so the row stays independent of the current
        /// label format. The owning pane re-sets DeviceDisplay whenever that format changes.
        /// </summary>
        public EventsPaneEventViewModel(IEvent e,
                                        string deviceDisplay,
                                        DeviceContextMenuViewModelFactory deviceContextMenuViewModelFactory,
                                        IEventAggregator eventAggregator)
        {
            Model = e;

            Key = e.Key;
            DeviceKey = e.Device.Key;
            NodeKey = e.Device.Node.Key;
            Network = e.Network.Name;
            Node = e.Node.Description.DefaultIfEmpty(e.Node.Address);
            DeviceAddress = e.Device.Address;
            DeviceAlias = e.Device.Description;
            // An empty event description is shown as the translated "None" text rather than a
            // blank cell.
            DeviceDescription = string.IsNullOrEmpty(e.DeviceDescription) ? "None".Translate(2454) : e.DeviceDescription;
            HasControl = e.Device.Node.HasControl;
            // This is true only when the event has a status class and at least one of the device's
            // file links has the same StatusClassId. With no status class it is false without
            // looking at the links.
            HasLinkedMedia = e.StatusClass != null && e.Device.FileLinks.Any(i => i.StatusClassId == e.StatusClass.Id);
            Status = e.ToDisplayString();
            // An event without a status class uses color value 0.
            EventColor = (e.StatusClass?.Color ?? 0).ToColor();
            DeviceType = e.Device.DeviceType.Description.Translate(e.Device.DeviceType.NumDescription);
            Time = e.Time;
            Priority = e.Priority;
            SequenceNumber = e.SequenceNumber;
            DeviceDisplay = deviceDisplay;
            DeviceContextMenuViewModelFactory = deviceContextMenuViewModelFactory;
            EventAggregator = eventAggregator;
            EventDisplay = e.ToDisplayString();

            // Both commands are created once per row and stay fixed for the row's lifetime.
            ShowFloorplanCommand = new DelegateCommand(ShowFloorplan);
            ShowDeviceDetailsCommand = new DelegateCommand<FrameworkElement>(ShowDeviceDetails);
        }

        DeviceContextMenuViewModelFactory DeviceContextMenuViewModelFactory { get; }

        IEventAggregator EventAggregator { get; }

        internal IEvent Model { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public string Key { get; }

        public string DeviceKey { get; }

        public string NodeKey { get; }

        public string DeviceDescription { get; }

        public string EventDisplay { get; }

        public string Network { get; }

        public string Node { get; }

        public string DeviceAddress { get; }

        public string DeviceAlias { get; }

        public string DeviceDisplay
        {
            get { return _deviceDisplay; }
            set { SetProperty(ref _deviceDisplay, value); }
        }

        public bool HasControl
        {
            get { return _hasControl; }
            set { SetProperty(ref _hasControl, value); }
        }

        public bool HasLinkedMedia { get; }

        public string Status { get; }

        public string DeviceType { get; }

        public Color EventColor { get; }

        public DateTime Time { get; }

        public uint Priority { get; }

        public uint SequenceNumber { get; }

        public ICommand ShowDeviceDetailsCommand { get; }

        public ICommand ShowFloorplanCommand { get; }

        /// <summary>
        /// Every read of this property asks the factory for a new context menu view model.
        /// </summary>
        public IDeviceContextMenuViewModel Context => DeviceContextMenuViewModelFactory.Create(Model.Device, Model, null);

        private void ShowFloorplan()
        {
            // Only the device is sent; the receiver decides what focusing on it means.
            EventAggregator.Publish(new DeviceFocusChangedEvent(Model.Device));
        }

        /// <summary>
        /// The rectangle starts at the element's top-left corner in screen coordinates. Its width
        /// comes from the enclosing ScrollViewer and its height from the element. A null element
        /// sends a null rectangle.
        /// </summary>
        private void ShowDeviceDetails(FrameworkElement element)
        {
            Rect? selectedEventRect = default(Rect?);
            if (element != null)
            {
                var scrollViewer = element.FindVisualParent<ScrollViewer>();
                selectedEventRect = new Rect(element.PointToScreen(new Point(0, 0)), new Size(scrollViewer.ActualWidth, element.ActualHeight));
            }
            // The row is marked selected before the request is published. EventsPaneViewModel
            // clears IsSelected on every row when a DevicePopupClosedEvent arrives.
            IsSelected = true;
            EventAggregator.Publish(new DeviceInfoRequestedEvent(selectedEventRect, false, Model.Device, Model));
        }

    }
}
