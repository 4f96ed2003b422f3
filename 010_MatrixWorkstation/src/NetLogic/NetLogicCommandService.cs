namespace Matrix.Workstation.NetLogic;

using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Commands;

/// <summary>
/// The network logic controller class manages the enumeration of commands available for a device and the
/// execution of those commands.
/// </summary>
internal sealed class NetLogicCommandService
{
    public NetLogicCommandService(
        CommandFileLocator commandFileLocator,
        CommandPermissions commandPermissions,
        Common.Client netLogicClient,
        IDevice device)
    {
        Device = device;
        CommandPermissions = commandPermissions;
        CommandFileLocator = commandFileLocator;
        CommandExecutor = new NetLogicCommandExector(netLogicClient, commandFileLocator);
    }

    private IDevice Device { get; }

    private CommandFileLocator CommandFileLocator { get; }

    private CommandExecutor CommandExecutor { get; }

    private CommandPermissions CommandPermissions { get; }

    /// <summary>
    /// Enumerate the allowed commands of the command menu that belongs to the node type of the device.
    /// </summary>
    /// <returns>Returns the collection of commands for the given device.</returns>
    public IEnumerable<NetLogicCommand> GetCommands()
    {
        var menu = CommandFileLocator.Locate(Device.Node.NodeType.Id);
        if (menu != null)
        {
            using (menu)
            {
                return menu
                    .Where(IsAllowed)
                    .Select(mi => new NetLogicCommand(mi.Name, mi.CommandId, Device))
                    .ToList();
            }
        }
        else
        {
            return new NetLogicCommand[0];
        }
    }

    private bool IsAllowed(PluginMenuItem menuItem)
    {
        // Application entries are excluded. Only items that have configuration permission for this
        // device type are offered.
        return !menuItem.IsApplication
            && CommandPermissions.HasConfigurationPermission(menuItem, AppType.UltraLite, Device.DeviceType.Id);
    }

    public void ExecuteCommand(int action, IDevice device, bool inverse = false)
    {
        CommandExecutor.Execute(action, device, inverse);
    }

    private sealed class NetLogicCommandExector(Common.Client client, CommandFileLocator commandFileLocator)
        : CommandExecutor(commandFileLocator)
    {
        private Common.Client Client { get; } = client;

        /// <summary>
        /// Commands run on the NetLogic client's own connection handle.
        /// </summary>
        protected override nint GetClientHandle() => Client.Handle;

        protected override bool UseEventStatus => false;
    }
}
