namespace Matrix.Workstation.NetLogic;

using Matrix.Common;
using Matrix.Workstation.Commands;

/// <summary>
/// The network logic command service factory creates services for a given device. The services are used to
/// enumerate commands that can be executed on the device and to execute a given command.
/// </summary>
internal sealed class NetLogicCommandServiceFactory
{
    public NetLogicCommandServiceFactory(CommandFileLocator commandFileLocator, CommandPermissions commandPermissions)
    {
        CommandFileLocator = commandFileLocator;
        CommandPermissions = commandPermissions;
    }

    private CommandPermissions CommandPermissions { get; }

    private CommandFileLocator CommandFileLocator { get; }

    /// <summary>
    /// A new service is built for each call, bound to one device and one client handle.
    /// </summary>
    public NetLogicCommandService Create(IDevice device, Common.Client client = null)
    {
        return new NetLogicCommandService(CommandFileLocator, CommandPermissions, client, device);
    }
}
