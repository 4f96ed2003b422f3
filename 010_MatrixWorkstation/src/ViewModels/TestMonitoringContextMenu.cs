/*
 * Builds a reduced device context menu from an existing one: it copies the title, keeps only
 * allow-listed panel commands, and reuses the source's clear-event command after enabling it. The
 * other command lists stay empty and the device-history command stays null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class TestMonitoringContextMenu : IDeviceContextMenuViewModel
    {
        /// <summary>
        /// Each command's Name is matched against this list with exact, case-sensitive string
        /// equality.
        /// </summary>
        private List<string> AvailablePanelCommands { get; set; } =  new List<string>()
        {
            "Acknowledge",
            "Reset",
            "Silence Panel"
        };

        public List<INamedCommand> UserResponseCommands { get; } = new List<INamedCommand>();
        public List<INamedCommand> SmokeControlDeviceCommands { get; } = new List<INamedCommand>();
        public List<INamedCommand> LinkedMediaCommands { get; } = new List<INamedCommand>();
        public List<INamedCommand> PanelCommands { get; } = new List<INamedCommand>();

        public TestMonitoringContextMenu(IDeviceContextMenuViewModel contextMenu)
        {
            Title = contextMenu.Title;

            // Filtering keeps the source order: a command named "Reset" is kept, and one named
            // "Disable" is dropped.
            PanelCommands = contextMenu.PanelCommands.Where(c => AvailablePanelCommands.Contains(c.Name)).ToList();

            // The explicit cast throws InvalidCastException if the source's command is some other
            // INamedCommand type.
            var cmd = (ClearEventCommand)contextMenu.ClearEventCommand;
            cmd.IsEnabled = true;
            ClearEventCommand = contextMenu.ClearEventCommand;
        }

        public string Title { get; set; }
        public INamedCommand DeviceHistoryCommand { get; set; }
        public INamedCommand ClearEventCommand { get; set; }
        IReadOnlyCollection<INamedCommand> IDeviceContextMenuViewModel.LinkedMediaCommands => LinkedMediaCommands;
        IReadOnlyCollection<INamedCommand> IDeviceContextMenuViewModel.PanelCommands => PanelCommands;
        IReadOnlyCollection<INamedCommand> IDeviceContextMenuViewModel.UserResponseCommands => UserResponseCommands;
        IReadOnlyCollection<INamedCommand> IDeviceContextMenuViewModel.SmokeControlDeviceCommands => SmokeControlDeviceCommands;
    }
}
