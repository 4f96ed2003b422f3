/*
 * Supplies a device context menu: a title, single commands to clear the event and open device
 * history, and read-only groups of linked media, panel, user response and smoke control device
 * commands.
 */
using System.Collections.Generic;

namespace Matrix.Workstation.ViewModels
{
    internal interface IDeviceContextMenuViewModel
    {
        string Title { get; }
        INamedCommand ClearEventCommand { get; }
        INamedCommand DeviceHistoryCommand { get; }
        IReadOnlyCollection<INamedCommand> LinkedMediaCommands { get; }
        IReadOnlyCollection<INamedCommand> PanelCommands { get; }
        IReadOnlyCollection<INamedCommand> UserResponseCommands { get; }
        IReadOnlyCollection<INamedCommand> SmokeControlDeviceCommands { get; }
    }
}
