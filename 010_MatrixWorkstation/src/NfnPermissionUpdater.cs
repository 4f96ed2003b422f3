/*
 * Turns the logged-in user's permissions and the cached mass notification mode into a permission
 * mask and pushes it to nfn. Run pushes once immediately. It then returns the UserChangedEvent
 * subscription, and disposing that subscription stops later pushes.
 */
using System;
using Matrix.Common;
using Matrix.Workstation.Users;

namespace Matrix.Workstation
{
    internal static class NfnPermissionUpdater
    {
        public static IDisposable Run(IEventAggregator eventAggregator, IUserLoginService userLoginService, IMatrixDataCache matrixDataCache, NfnProperties nfn)
        {
            UpdateUserPermissions(userLoginService.User.Permissions, matrixDataCache.MassNotificationMode, nfn);
            // The handler ignores the event payload and rereads userLoginService.User and the
            // cached mode, so each push reflects whoever is logged in when the event arrives.
            return eventAggregator.GetEvent<UserChangedEvent>().Subscribe(user => UpdateUserPermissions(userLoginService.User.Permissions, matrixDataCache.MassNotificationMode, nfn));
        }

        private static void UpdateUserPermissions(UserPermissions userPermissions, MassNotificationMode massNotificationMode, NfnProperties nfn)
        {
            var permissions = GetNfnPermissions(userPermissions, massNotificationMode);
            // The mode is passed as its integer value next to the mask, so the receiver sees the
            // mode that decided whether the reset flag could be set.
            nfn.ExecuteRunning(n => n.SetPermissions(permissions, (int)massNotificationMode));
        }

        /// <summary>
        /// Starts from zero and adds one SetFlag value per granted permission, with CanFieldAck
        /// adding two values; a user with only CanFieldAck and CanSilence gets flags 1, 2 and 32.
        /// </summary>
        private static long GetNfnPermissions(UserPermissions userPermissions, MassNotificationMode massNotificationMode)
        {
            var permissions = 0L;
            if (userPermissions.CanFieldAck)
            {
                permissions = permissions.SetFlag(2L);
                permissions = permissions.SetFlag(1L);
            }
            if (userPermissions.CanActivate)
            {
                permissions = permissions.SetFlag(4L);
            }
            if (userPermissions.CanDisable)
            {
                permissions = permissions.SetFlag(8L);
            }
            if (userPermissions.CanSilence)
            {
                permissions = permissions.SetFlag(32L);
            }
            // Reset (16) depends on the mode as well as the permission; in any mode other than
            // NonLatching, CanReset is ignored.
            if (massNotificationMode == MassNotificationMode.NonLatching && userPermissions.CanReset)
            {
                permissions = permissions.SetFlag(16L);
            }
            if (userPermissions.CanEvacuate)
            {
                permissions = permissions.SetFlag(128L);
            }
            if (userPermissions.CanConfigureSystem)
            {
                permissions = permissions.SetFlag(64L);
            }
            return permissions;
        }
    }
}
