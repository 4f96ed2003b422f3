/*
 * Answers the permission questions asked about plugin menu items by combining per-item flags with
 * the data cache, the logged-in user's permissions and the KeyPermissions licence flags.
 */
using JetBrains.Annotations;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.Commands
{
  internal sealed class CommandPermissions
  {
    public CommandPermissions([NotNull] IMatrixDataCache matrixDataCache, [NotNull] IUserLoginService userLoginService,
                              [NotNull] KeyPermissions keyPermissions)
    {
      MatrixDataCache = matrixDataCache;
      UserLoginService = userLoginService;
      KeyPermissions = keyPermissions;
    }

    private KeyPermissions KeyPermissions { get; }
    private IMatrixDataCache MatrixDataCache { get; }
    private IUserLoginService UserLoginService { get; }

    /// <summary>
    /// An item counts as confirmed when it is flagged so itself, or when every bit of its
    /// UserSecurity value is set in the cache's ConfirmedCommands.
    /// </summary>
    public bool IsConfirmed(PluginMenuItem menuItem) => menuItem.IsConfirmed || MatrixDataCache.ConfirmedCommands.HasFlag(menuItem.UserSecurity);

    public bool HasUserPermission(int securityFlags) => UserLoginService.User.Permissions.HasPermission(securityFlags);

    public bool HasConfigurationPermission(PluginMenuItem menuItem, AppType appType, int? deviceType = null)
    {
      // While mass notification mode is on, only items allowed in mass notification pass. The item
      // must then allow the app type and, if a device type is given, that device type as well.
      if (MatrixDataCache.MassNotificationMode == MassNotificationMode.Disabled || menuItem.IsAllowedInMassNotification)
        if (menuItem.IsAllowed(appType))
          return deviceType == null || menuItem.IsAllowed(deviceType.Value);

      return false;
    }

    /// <summary>
    /// Application items pass even when the UL control licence flag is off.
    /// </summary>
    public bool HasKeyPermission(PluginMenuItem menuItem) => KeyPermissions.CanUlControl || menuItem.IsApplication;
  }
}
