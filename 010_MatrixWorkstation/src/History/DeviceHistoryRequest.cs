/*
 * Opens the history view filtered to one device. It passes the device's network, node and own
 * address to the history pane view model, then adds or shows the "History" pane.
 */
using System;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.History
{
    using Views;
    using ViewModels;

    internal sealed class DeviceHistoryRequest
    {
        public DeviceHistoryRequest(ModularView modularView, Lazy<HistoryPaneViewModel> historyPaneViewModel)
        {
            ModularView = modularView;
            HistoryPaneViewModel = historyPaneViewModel;
        }

        private ModularView ModularView { get; }

        /// <summary>
        /// Lazy, so the view model is created on the first Execute and not when this request is
        /// built.
        /// </summary>
        private Lazy<HistoryPaneViewModel> HistoryPaneViewModel { get; }

        public void Execute(IDevice device)
        {
            HistoryPaneViewModel.Value.SetDeviceFilter(device.Node.Network.Address, device.Node.Address, device.Address);
            ModularView.AddOrShow("History");
        }
    }
}
