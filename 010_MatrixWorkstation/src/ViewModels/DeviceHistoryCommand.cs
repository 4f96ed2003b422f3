/*
 * Menu entry that opens device history: on execution it passes the device to the history request
 * and then brings up the History pane. Its enabled state is fixed when it is created.
 */
using Matrix.Common.Db;
using Matrix.Workstation.History;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class DeviceHistoryCommand : NamedCommand
    {
        public DeviceHistoryCommand(IDevice device, bool enabled, ModularView modularView, DeviceHistoryRequest deviceHistoryRequest)
            : base("History of Device".Translate())
        {
            Device = device;
            IsEnabled = enabled;
            ModularView = modularView;
            DeviceHistoryRequest = deviceHistoryRequest;
        }

        private bool IsEnabled { get; }
        private IDevice Device { get; }
        private ModularView ModularView { get; }
        private DeviceHistoryRequest DeviceHistoryRequest { get; }

        public override void Execute(object parameter)
        {
            // The device is handed to the history request before the pane is shown.
            DeviceHistoryRequest.Execute(Device);
            ModularView.AddOrShow("History");
        }

        public override bool CanExecute(object parameter)
        {
            return IsEnabled;
        }
    }
}
