/*
 * Raises and clears workstation license trouble events for each gateway license entry, then keeps
 * rechecking on a timer whose period depends on the result. Each ClientGatewayLicenseInfo event
 * and each poll tick runs TroubleGenerator and then StartOrStopPooling. That method keeps a
 * 5-second poll while any entry still needs checking and a 12-hour poll otherwise. Results go into
 * ClientLocalEventCache as marked troubles or unmarked restores, and poll ticks and Dispose share
 * the Sync lock.
 */
using System;
using System.Threading;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Client;
using Unity;

namespace Matrix.Workstation
{
    /// <summary>
    /// This class checks for LCH licenses and generates troubles to LicenseTroubleEvents
    /// </summary>
    internal sealed class LCHTroubleGenerator: IDisposable
    {
        private IMatrixDataCache MatrixDataCache { get; set; }
        private IDisposable PollingTask { get; set; }
        private ClientLocalEventCache ClientLocalEventCache { get; set; }
        private ClientGatewayLicenseInfo ClientGatewayLicenseInfo { get; }

        private const int PoolingTimeForTrouble = 5_000;
        private const int PoolingTimeForNoTrouble = 1000 * 60 * 60 * 4 * 3; // 12 hours

        private object Sync { get; } = new object();
        /// <summary>
        /// Zero means no poll is running; Dispose resets it so the next StartOrStopPooling call is
        /// sure to create a poll.
        /// </summary>
        private int CurrentPoolingTime;

        /// <summary>
        /// Constructor for LCHTroubleGenerator.
        /// </summary>
        public LCHTroubleGenerator(ClientLocalEventCache clientLocalEventCache, IMatrixDataCache matrixDataCache, ClientGatewayLicenseInfo clientGatewayLicenseInfo)
        {
            this.MatrixDataCache = matrixDataCache;
            ClientLocalEventCache = clientLocalEventCache;
            ClientGatewayLicenseInfo = clientGatewayLicenseInfo;
            // Checks run only when this event fires, so nothing polls until the first one.
            ClientGatewayLicenseInfo.LCHTroubleGeneratorEvent += LicenseCheck;
        }

        private void LicenseCheck()
        {
            var hasAnyTrouble = TroubleGenerator();
            StartOrStopPooling(hasAnyTrouble);
        }

        private void StartOrStopPooling(bool isAnyTrouble)
        {
            // Restarts the poll only when the wanted period differs from the running one. Example:
            // starting at 0 with no trouble, 0 differs from 12 hours, so a 12-hour poll starts. A
            // later tick that finds trouble swaps it for a 5-second poll, and a tick that still
            // finds trouble leaves that poll alone.
            if ((isAnyTrouble && PollingTask == null) || (isAnyTrouble && CurrentPoolingTime != PoolingTimeForTrouble) || (!isAnyTrouble && CurrentPoolingTime != PoolingTimeForNoTrouble))
            {
                // Dispose clears both PollingTask and CurrentPoolingTime, so the block below
                // builds the replacement poll with the new period.
                Dispose();
                if (PollingTask == null)
                {
                    CurrentPoolingTime = isAnyTrouble ? PoolingTimeForTrouble : PoolingTimeForNoTrouble;
                    PollingTask = TaskHelpers.Poll((CancellationToken token) =>
                    {
                        // Monitor locks are reentrant, so the Dispose reached through the nested
                        // StartOrStopPooling can take Sync again on this thread. The token check
                        // skips a tick whose poll was already cancelled.
                        lock (Sync)
                        {
                            if (token.IsCancellationRequested)
                                return;
                            var hasAnyTrouble = TroubleGenerator();
                            StartOrStopPooling(hasAnyTrouble);
                        }
                    }, CurrentPoolingTime);
                }
            }
        }

        private bool TroubleGenerator()
        {
            bool hasAnyTrouble = false;
            foreach(var licenseInfo in ClientGatewayLicenseInfo.LicenseInfos)
            {
                // if all check points are valid ChekForTrouble needs to be set as false until next refresh.
                if (licenseInfo.ChekForTrouble)
                {
                    // Each check raises its trouble when the condition holds and otherwise
                    // restores it. The combined mismatch-and-expired trouble is raised alongside
                    // the separate mismatch and expired troubles, not instead of them.
                    ShowOrRestoreLicenseTrouble(!licenseInfo.OneTimeLicenseExist, licenseInfo.IpAddress, licenseInfo.IpAddress, MLStrings.LicenseNotAvailableTrouble, MLStrings.LicenseNotAvailableTroubleRestored, string.Empty);
                    ShowOrRestoreLicenseTrouble(licenseInfo.OneTimeLicenseExist && !licenseInfo.PanelLicenseExist, licenseInfo.IpAddress, licenseInfo.IpAddress, MLStrings.PanelLicenseNotAvailableTrouble, MLStrings.PanelLicenseNotAvailableTroubleRestore, string.Empty);
                    // The action text shows the shortfall, for example DatabaseNodeCount 12 and
                    // PanelCount 10 turn "%1" into "2".
                    ShowOrRestoreLicenseTrouble(licenseInfo.PanelLicenseExist && !licenseInfo.PanelLicenseCountIsValid, licenseInfo.IpAddress, licenseInfo.IpAddress, MLStrings.PanelLicenseCountMissmatch, MLStrings.PanelLicenseCountMissmatchRestore, MLStrings.PanelLicenseCountMissmatchActionDesc.Replace("%1", (licenseInfo.DatabaseNodeCount - licenseInfo.PanelCount).ToString()));
                    ShowOrRestoreLicenseTrouble(licenseInfo.PanelLicenseExist && licenseInfo.PanelLicenseExpiredCount > 0, licenseInfo.IpAddress, licenseInfo.IpAddress, MLStrings.PanelLicenseCountExpired, MLStrings.PanelLicenseCountExpiredRestore, MLStrings.PanelLicenseCountExpiredActionDesc.Replace("%1", licenseInfo.PanelLicenseExpiredCount.ToString()));
                    ShowOrRestoreLicenseTrouble(licenseInfo.PanelLicenseExist && !licenseInfo.PanelLicenseCountIsValid && licenseInfo.PanelLicenseExpiredCount > 0, licenseInfo.IpAddress, licenseInfo.IpAddress, MLStrings.PanelLicenseMismacthAndExpired, MLStrings.PanelLicenseMismacthAndExpiredRestore, MLStrings.PanelLicenseMismacthAndExpiredActionDesc.Replace("%1", (licenseInfo.DatabaseNodeCount - licenseInfo.PanelCount).ToString()).Replace("%2", licenseInfo.PanelLicenseExpiredCount.ToString()));

                    // Setting ChecForTrouble as false, so we don't have to check this ip address which is valid until next refresh.
                    if (licenseInfo.PanelLicenseCountIsValid && licenseInfo.PanelLicenseExpiredCount == 0)
                        licenseInfo.ChekForTrouble = false;
                }

                // An entry whose flag stayed set keeps the fast 5-second poll running.
                if (licenseInfo.ChekForTrouble)
                    hasAnyTrouble = true;
            }

            return hasAnyTrouble;
        }

        private void ShowOrRestoreLicenseTrouble(bool showTrouble, string device, string desciption, string troubleMsg, string restoreMsg, string actionDesc)
        {
            if (showTrouble)
            {
                // Add is called on every check while the condition holds, so a persisting trouble
                // is added again on each 5-second tick.
                ClientLocalEventCache.Add(new ClientLocalEvent($"{device}", DeviceType.Workstation, Status.Trouble, EvntPlEnumState.EnumState_PI_EventMarkerState_MARKED, $"{desciption}", troubleMsg, actionDesc));
            }
            else
            {
                // A restore is added only when the matching trouble, keyed by device, description
                // and trouble message, is in the cache, so troubles never raised produce no
                // restore events.
                if (ClientLocalEventCache.IsEventExistInCache(device, desciption, troubleMsg))
                    ClientLocalEventCache.Add(new ClientLocalEvent($"{device}", DeviceType.Workstation, Status.Trouble, EvntPlEnumState.EnumState_PI_EventMarkerState_UNMARKED, $"{desciption}", restoreMsg, ""));
            }
        }

        /// <summary>
        /// Dispose LCHTroubleGenerator
        /// </summary>
        public void Dispose()
        {
            // Taking Sync makes Dispose wait for a running poll tick to finish before its poll is
            // disposed.
            lock (Sync)
                PollingTask?.Dispose();

            CurrentPoolingTime = 0;
            PollingTask = null;
        }
    }
}
