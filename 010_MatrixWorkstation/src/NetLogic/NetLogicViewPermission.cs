/*
 * Works out whether the current user may open, close and view the NetLogic pane. The result is
 * recalculated when the logged-in user changes or the workstation's NetLogic switch changes. The
 * licence flag is read once, at construction, and a licence failure is reported ahead of the base
 * error text.
 */
namespace Matrix.Workstation.NetLogic;

using System;
using Matrix.Common;
using Matrix.Workstation.Users;

internal sealed class NetLogicViewPermission : ViewPermission
{
    public NetLogicViewPermission(IUserLoginService userLoginService, WorkstationData workstationData, SystemConfiguration systemConfiguration, KeyPermissions keyPermissions)
    {
        UserLoginService = userLoginService;
        WorkstationData = workstationData;
        SystemConfiguration = systemConfiguration;
        CanUseNetLogic = keyPermissions.CanUseNetLogic;

        UserLoginService.UserChanged.Subscribe(_ => UpdateProperties());
        WorkstationData.IsNetLogicEnabledChanged += (sender, e) => UpdateProperties();

        UpdateProperties();
    }

    private IUserLoginService UserLoginService { get; }

    private WorkstationData WorkstationData { get; }

    private SystemConfiguration SystemConfiguration { get; }

    private bool CanUseNetLogic { get; }

    public override string PermissionError
    {
        get
        {
            if (!CanUseNetLogic)
            {
                return "Feature unavailable due to licensing".Translate();
            }

            return base.PermissionError;
        }
    }

    private void UpdateProperties()
    {
        // Opening needs all four at once: rights to configure the system, the licence, the
        // system-wide allowance and the workstation's enablement.
        bool canOpen = UserLoginService.User.Permissions.CanConfigureSystem
            && CanUseNetLogic
            && SystemConfiguration.AllowNetLogic
            && WorkstationData.IsNetLogicEnabled;

        CanOpen = canOpen;
        // Closing needs only configuration rights, so such a user can still close the pane after
        // NetLogic is switched off.
        CanClose = UserLoginService.User.Permissions.CanConfigureSystem || canOpen;
        CanView = canOpen;
    }

}
