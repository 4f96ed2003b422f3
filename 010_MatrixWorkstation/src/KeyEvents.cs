/*
 * Reports the workstation's software-license state as local key events, once immediately and then
 * every 5 seconds through a poll; disposing the returned handle stops the poll. Each call adds one
 * interval to a shared counter and, after about four hours' worth of calls, refreshes the license
 * details before checking. The checks run in a fixed order and stop at the first one that fails,
 * so each call adds at most one event. When every check passes, a normal-state restored event is
 * added instead.
 */
using System;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop;
using Matrix.Common.SoftwareLicensing;
using Matrix.Workstation.Client;

namespace Matrix.Workstation
{
    internal static class KeyEvents
    {
        /// <summary>
        /// Static and shared by all callers; holds elapsed time in ms that is estimated by adding
        /// one interval per call, not measured.
        /// </summary>
        private static int REFRESH_COUNTER;
        /// <summary>
        /// 14,400,000 ms is four hours.
        /// </summary>
        private const int REFRESH_CHECK_DURATION_IN_MS = 14400000;
        private const int WARNING_CHECK_DURATION_IN_MS = 5000;

        public static IDisposable Report(KeyPermissions keyPermissions, ClientLocalEventCache clientLocalEventCache)
        {
            // The first check runs at once, so the caller does not have to wait one interval for
            // it; it also counts toward the refresh counter.
            ReportWarning(keyPermissions, clientLocalEventCache);
            return TaskHelpers.Poll(new Action(() => ReportWarning(keyPermissions, clientLocalEventCache)), WARNING_CHECK_DURATION_IN_MS);
        }

        private static void ReportWarning(KeyPermissions keyPermissions, ClientLocalEventCache clientLocalEventCache)
        {
            REFRESH_COUNTER += WARNING_CHECK_DURATION_IN_MS;
            // The comparison is strict: at 5000 per call the counter reaches 14,405,000 on the
            // 2,881st call, which triggers the refresh and resets the counter to 0.
            if (REFRESH_COUNTER > REFRESH_CHECK_DURATION_IN_MS)
            {
                REFRESH_COUNTER = 0;
                WorkstationLicenseInfo.RefreshLicenseDetails();
            }

            if (!WorkstationLicenseInfo.IsOneTimeLicenseExist)
            {
                clientLocalEventCache.SendKeyEvent(MLStrings.OneTimeLicenseRequired, true);
                return;
            }

            if (!WorkstationLicenseInfo.IsWorkstationLicenseExist)
            {
                clientLocalEventCache.SendKeyEvent(MLStrings.SubscriptionLicenseRequired, true);
                return;
            }

            if (WorkstationLicenseInfo.IsLicenseExpired)
            {
                // An expired license produces one of two messages, depending on whether the
                // hardware is verified.
                if (WorkstationUlHardware.IsVerified)
                {
                    clientLocalEventCache.SendKeyEvent(MLStrings.SoftwareLicenseExpired, true);
                    return;
                }

                clientLocalEventCache.SendKeyEvent(MLStrings.SoftwareLicenseRenew, true);
                return;
            }

            if (!keyPermissions.IsValid)
            {
                clientLocalEventCache.SendKeyEvent(MLStrings.SoftwareLicenseNotValid, true);
                return;
            }

            if (keyPermissions.IsValid)
            {
                // Reached only when all checks above passed; the event is in the Normal state, and
                // it is added again on every such call.
                clientLocalEventCache.SendKeyEvent(MLStrings.SoftwareLicenseRestored, false);
            }
        }

        /// <summary>
        /// Wraps the description in a workstation Trouble event under the SoftwareLicense category;
        /// isOffnormal chooses between the Offnormal and Normal states.
        /// </summary>
        private static void SendKeyEvent(this ClientLocalEventCache source, string eventDescription, bool isOffnormal = true)
        {
            source.Add(new ClientLocalEvent(
                MLStrings.SoftwareLicense,
                DeviceType.Workstation,
                Status.Trouble,
                isOffnormal ? LdcSharedKernel.EvntPlEnumState.Offnormal : LdcSharedKernel.EvntPlEnumState.Normal,
                MLStrings.SoftwareLicense,
                eventDescription,
                ""));
        }
    }
}
