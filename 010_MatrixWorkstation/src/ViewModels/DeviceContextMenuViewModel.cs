/*
 * Holds a device context menu's title and its commands, split into four command lists plus two
 * single commands.
 */
using System.Collections.Generic;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class DeviceContextMenuViewModel : IDeviceContextMenuViewModel
    {
        public string Title { get; set; }

        public List<INamedCommand> UserResponseCommands { get; } = new List<INamedCommand>();

        public List<INamedCommand> SmokeControlDeviceCommands { get; } = new List<INamedCommand>();

        public List<INamedCommand> LinkedMediaCommands { get; } = new List<INamedCommand>();

        public List<INamedCommand> PanelCommands { get; } = new List<INamedCommand>();

        public INamedCommand DeviceHistoryCommand { get; set; }

        public INamedCommand ClearEventCommand { get; set; }

        /// <summary>
        /// Each list is exposed to the interface through an explicit implementation as a read-only
        /// collection over the same list instance. Code holding only the interface sees items added
        /// later through the public List properties, but has no Add of its own.
        /// </summary>
        IReadOnlyCollection<INamedCommand> IDeviceContextMenuViewModel.LinkedMediaCommands => LinkedMediaCommands;

        IReadOnlyCollection<INamedCommand> IDeviceContextMenuViewModel.PanelCommands => PanelCommands;

        IReadOnlyCollection<INamedCommand> IDeviceContextMenuViewModel.UserResponseCommands => UserResponseCommands;

        IReadOnlyCollection<INamedCommand> IDeviceContextMenuViewModel.SmokeControlDeviceCommands => SmokeControlDeviceCommands;
    }
}
