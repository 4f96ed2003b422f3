/*
 * Lists the commands a device offers. It loads the plugin menu for the device's node type and
 * keeps the items the configuration allows for the UL app type and the device's type. Each kept
 * item becomes a ClientCommand carrying its confirmation, control, user permission and key
 * permission results.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation.Commands
{
  internal sealed class DeviceCommandAccessor
  {
    public DeviceCommandAccessor([NotNull] CommandFileLocator commandFileLocator, [NotNull] CommandPermissions commandPermissions)
    {
      CommandFileLocator = commandFileLocator;
      CommandPermissions = commandPermissions;
    }

    private CommandFileLocator CommandFileLocator { get; }
    private CommandPermissions CommandPermissions { get; }

    [NotNull]
    [ItemNotNull]
    public IEnumerable<ClientCommand> GetCommands([NotNull] IDevice device)
    {
      // A device without a node falls back to id 0, which Locate answers with null, so the method
      // returns an empty sequence.
      using (PluginMenu menu = CommandFileLocator.Locate(device.Node?.NodeType.Id ?? 0))
      {
        if (menu != null)
          return menu
                 .Where(mi => CommandPermissions.HasConfigurationPermission(mi, AppType.UL, device.DeviceType?.Id ?? 0))
                 .Select(pluginMenuItem => new ClientCommand(pluginMenuItem.Name,
                                                             pluginMenuItem.CommandId,
                                                             pluginMenuItem.IsApplication ? menu.ApplicationName : null,
                                                             CommandPermissions.IsConfirmed(pluginMenuItem),
                                                             device,
                                                             device.Node.HasControl || pluginMenuItem.IsApplication,
                                                             CommandPermissions.HasUserPermission(pluginMenuItem.UserSecurity),
                                                             CommandPermissions.HasKeyPermission(pluginMenuItem)))
                 .ToList();
      }

      return Enumerable.Empty<ClientCommand>();
    }
  }
}
