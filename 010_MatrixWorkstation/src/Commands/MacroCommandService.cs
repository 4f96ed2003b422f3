/*
 * Turns a macro into ClientCommands and runs them. For each macro option it loads the plugin menu
 * of the option's device and lets the caller's selector pick an item. The item is kept only if it
 * is not an application entry and the configuration allows it for UL on that device type.
 * ExecuteCommands later sends the kept commands through DeviceCommandExecutor.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation.Commands
{
  internal sealed class MacroCommandService
  {
    public MacroCommandService([NotNull] CommandFileLocator commandFileLocator, [NotNull] CommandPermissions commandPermissions,
                               [NotNull] IMatrixDataCache matrixDataCache, [NotNull] DeviceCommandExecutor commandExecutor)
    {
      CommandFileLocator = commandFileLocator;
      CommandPermissions = commandPermissions;
      MatrixDataCache = matrixDataCache;
      CommandExecutor = commandExecutor;
    }

    private CommandFileLocator CommandFileLocator { get; }
    private DeviceCommandExecutor CommandExecutor { get; }
    private CommandPermissions CommandPermissions { get; }
    private IMatrixDataCache MatrixDataCache { get; }

    public IEnumerable<ClientCommand> GetCommands(int macroKey, Func<PluginMenu, MacroOption, PluginMenuItem> getItem)
    {
      var clientCommands = new List<ClientCommand>();
      // An unknown macro key yields an empty list, not null.
      Macro macro = MatrixDataCache.GetMacro(macroKey);

      if (macro != null)
        foreach (MacroOption option in macro.MacroOptions)
        {
          IDevice device = option.Device;
          using (PluginMenu menu = CommandFileLocator.Locate(device.Node.NodeType.Id))
            if (menu != null)
            {
              // The selector decides how an option maps to an item, by CommandId or by name; a
              // null result drops that option.
              PluginMenuItem item = getItem(menu, option);
              if (item != null && IsAllowed(item, device))
                clientCommands.Add(new ClientCommand(item.Name,
                                                     item.CommandId,
                                                     null,
                                                     false,
                                                     device,
                                                     device.Node.HasControl,
                                                     CommandPermissions.HasUserPermission(item.UserSecurity),
                                                     CommandPermissions.HasKeyPermission(item)));
            }
        }

      return clientCommands;
    }

    public void ExecuteCommands(IEnumerable<ClientCommand> commands) =>
      commands.ForEach(c => CommandExecutor.Execute(c.Action, c.Target));

    private bool IsAllowed(PluginMenuItem menuItem, IDevice device) =>
      !menuItem.IsApplication && CommandPermissions.HasConfigurationPermission(menuItem, AppType.UL, device.DeviceType.Id);
  }
}
