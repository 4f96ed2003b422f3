/*
 * Shows a single device information popup and keeps it in step with the event aggregator. A
 * DeviceInfoRequestedEvent replaces any open popup with a new one. User changes, screen selection
 * and device focus changes close the popup, and event updates for the shown device are forwarded
 * to its view model. Closing the window publishes DevicePopupClosedEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

using Matrix.Common;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    internal sealed class DevicePopupService : IDisposable
    {
        public DevicePopupService(IEventAggregator eventAggregator, WorkstationData workstationData, IMatrixDataCache matrixDataCache)
        {
            EventAggregator = eventAggregator;
            WorkstationData = workstationData;
            MatrixDataCache = matrixDataCache;

            // All five subscriptions are made at construction and live until Dispose. Event
            // updates use plain Subscribe, while the other four use SubscribeUi.
            Subscriptions = new List<IDisposable>
            {
                EventAggregator.GetEvent<DeviceInfoRequestedEvent>().SubscribeUi(OnDevicePopupRequested),
                EventAggregator.GetEvent<EventUpdateEvent>().Select(e => e.Event).Subscribe(OnEventUpdate),
                EventAggregator.GetEvent<UserChangedEvent>().Select(e => e.User).SubscribeUi(OnUserChange),
                EventAggregator.GetEvent<DeviceFocusChangedEvent>().Select(e => e.Device).SubscribeUi(OnDeviceFocusChanged),
                EventAggregator.GetEvent<ScreenSelectedEvent>().Select(e => e.ScreenId).SubscribeUi(OnScreenSelected)
            };
        }

        private IEventAggregator EventAggregator { get; }

        private WorkstationData WorkstationData { get; }

        private IMatrixDataCache MatrixDataCache { get; }

        private DevicePopupWindow Popup { get; set; }

        private IEnumerable<IDisposable> Subscriptions { get; }

        public void Dispose()
        {
            Subscriptions.ForEach(s => s.Dispose());
        }

        /// <summary>
        /// Does nothing when no popup is open. Clearing Popup makes OnEventUpdate ignore updates
        /// until a new popup is shown.
        /// </summary>
        private void ClosePopup()
        {
            Popup?.ClosePopup();
            Popup = null;
        }

        private void OnDevicePopupRequested(DeviceInfoRequestedEvent obj)
        {
            // The old popup is closed first, so a request with a missing device or rectangle
            // simply dismisses the current popup.
            ClosePopup();

            if (obj.Device == null || obj.ViewRectangle == null)
            {
                return;
            }

            var statusClassForeground = MatrixDataCache.GetStatusClass((int)StatusClassSpecialId.Normal);
            // The text colour comes from the Normal status class; White is used when that class is
            // not found.
            var foreground = statusClassForeground?.Color.ToColor() ?? System.Windows.Media.Colors.White;

            // Icon requests pass no position list, and other requests pass Right followed by Left.
            var viewModel = new DevicePopupWindowViewModel(
                obj.Device,
                obj.Event,
                obj.ViewRectangle.Value,
                WorkstationData,
                foreground,
                obj.IsIcon
                    ? null
                    : new[]
                    {
                        DevicePopupWindowViewModel.Position.Right,
                        DevicePopupWindowViewModel.Position.Left
                    });

            Popup = new DevicePopupWindow(viewModel);
            Popup.CloseRequested += OnPopupClosed;

            Popup.Show();
        }

        /// <summary>
        /// The handler removes itself, so the closed window no longer holds a reference back to
        /// this service.
        /// </summary>
        private void OnPopupClosed(object sender, EventArgs e)
        {
            ((DevicePopupWindow)sender).CloseRequested -= OnPopupClosed;

            EventAggregator.Publish(new DevicePopupClosedEvent());
        }

        private void OnUserChange(User user)
        {
            ClosePopup();
        }

        private void OnScreenSelected(int screenId)
        {
            ClosePopup();
        }

        private void OnDeviceFocusChanged(IDevice device)
        {
            ClosePopup();
        }

        private void OnEventUpdate(IEvent e)
        {
            // Only updates whose device key matches the open popup's view model are applied.
            if (Popup?.DataContext is DevicePopupWindowViewModel viewModel &&
                viewModel.DeviceKey == e.Device.Key)
            {
                viewModel.UpdateEvent(e);
            }
        }
    }
}
