/*
 * Builds the list of device commands the current user may run. It loads a plugin menu from the
 * command file locator and filters the items through several permission checks. Each item that
 * passes becomes an IxdaRenCommand whose request type is the item's command id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;

using Matrix.Workstation.Commands;

namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenCommandAccessor
    {
        public IxdaRenCommandAccessor(CommandFileLocator commandFileLocator, CommandPermissions commandPermissions)
        {
            CommandFileLocator = commandFileLocator;
            CommandPermissions = commandPermissions;
        }

        private CommandFileLocator CommandFileLocator { get; }
        private CommandPermissions CommandPermissions { get; }

        public IEnumerable<IxdaRenCommand> GetCommands(int commandFlags)
        {
            // ToList runs the query before the using block disposes the menu, because a lazy query
            // returned from here would enumerate a disposed menu. A null menu gives an empty
            // sequence.
            using (var pluginMenu = CommandFileLocator.Locate(113))
            {
                return pluginMenu?.Where(menuItem => IsAllowed(menuItem, commandFlags))
                                  .Select(menuItem => new IxdaRenCommand(menuItem.Name, (IxdaRenRequestType)menuItem.CommandId, CommandPermissions.IsConfirmed(menuItem)))
                                  .ToList() ?? Enumerable.Empty<IxdaRenCommand>();
            }
        }

        private bool IsAllowed(PluginMenuItem menuItem, int commandFlags)
        {
            // An item passes only if all of these hold: it is not an application; its bit is set
            // in commandFlags, the mask being 2 to the power of CommandId minus one (id 3 tests
            // 4); the user has its security level; the key permission holds, except for the
            // Library command; and the configuration permits it.
            return !menuItem.IsApplication && commandFlags.HasFlag((int)Math.Pow(2, menuItem.CommandId - 1)) &&
                   CommandPermissions.HasUserPermission(menuItem.UserSecurity) && (CommandPermissions.HasKeyPermission(menuItem) || menuItem.CommandId == (int)IxdaRenRequestType.Library) &&
                   CommandPermissions.HasConfigurationPermission(menuItem, AppType.IxdaRen);
        }
    }
}
