/*
 * Raises local trouble events on the workstation when configured data relies on features that the
 * key permissions do not license. Run checks NetLogic equations, email addresses and TAP pagers
 * once. It runs the operating-mode check immediately and then again every 30 seconds, and
 * disposing the returned handle stops that polling.
 */
using System;
using System.Linq;

using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Client;

namespace Matrix.Workstation
{
    internal static class DataPermissionValidator
    {
        public static IDisposable Run(KeyPermissions keyPermissions, SystemConfiguration systemConfiguration, ClientLocalEventCache clientLocalEventCache, WorkstationData workstationData, Matrix.Common.Db.INetLogicDB netLogicDatabase)
        {
            // Create a validation action.
            Action validate = () =>
            {
                // Add trouble event if system mode doesn't match system configuration and licensing.
                if (!keyPermissions.CanUlControl &&
                    systemConfiguration.SystemMode != SystemModeEnum.Auto &&
                    systemConfiguration.SystemMode != SystemModeEnum.Test)
                {
                    // Without UL control licensing, only the Auto and Test modes are accepted; any
                    // other mode adds the trouble.
                    AddDataPermissionTrouble(clientLocalEventCache, "Operating Mode".Translate(4833), "System mode does not match key licensing and is not supported".Translate(10911));
                }
            };

            // A trouble is added only when the feature is unlicensed and data for it exists, so an
            // empty equation list raises nothing.
            if (!keyPermissions.CanUseNetLogic && netLogicDatabase.GetEquations().Any())
            {
                AddDataPermissionTrouble(
                    clientLocalEventCache,
                    "NetLogic".Translate(5040),
                    "NetLogic unavilable due to licensing".Translate(10912));
            }

            if (!keyPermissions.CanEmail && workstationData.Emails.Any())
            {
                AddDataPermissionTrouble(
                    clientLocalEventCache,
                    "Email".Translate(6009),
                    "Email Unavailable due to licensing".Translate(10913));
            }

            if (!keyPermissions.CanTextPage && workstationData.TapPagers.Any())
            {
                AddDataPermissionTrouble(
                    clientLocalEventCache,
                    "Pager".Translate(3784),
                    "Pager Unavailable due to licensing".Translate(10914));
            }

            validate();

            // Re-runs only the mode check every 30000 ms, so a later change of SystemMode is
            // caught. The caller owns the returned subscription.
            var subscription = TaskHelpers.Poll(validate, 30000);

            return subscription;
        }

        /// <summary>
        /// Each trouble uses the device label as both the device name and the location text, with
        /// Workstation type and AlarmOn state.
        /// </summary>
        private static void AddDataPermissionTrouble(this ClientLocalEventCache source, string device, string eventDescription)
        {
            source.Add(new ClientLocalEvent(device, DeviceType.Workstation, Status.Trouble, EvntPlEnumState.AlarmOn, device, eventDescription, ""));
        }
    }
}
