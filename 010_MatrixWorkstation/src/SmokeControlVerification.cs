/*
 * Times how long a switched smoke control icon takes to confirm its new state, and raises a local
 * trouble event if it misses the timeout. VerifyOn and VerifyOff replace any timer for the icon
 * with a new one, unless the matching verified flag is already set. Run polls all timers, removing
 * confirmed ones and raising trouble once for each expired one. Trouble events and returns to
 * normal are posted to ClientLocalEventCache under an address built from the icon caption, which
 * GetTroubleEventKey reuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Client;

namespace Matrix.Workstation
{
    internal sealed class SmokeControlVerification
    {
        private static int VerificationTroubleStatus => Status.Trouble;
        /// <summary>
        /// Replaced rather than changed in place. At most one timer per icon id is kept, because
        /// every add is preceded by a Reset.
        /// </summary>
        private IEnumerable<VerificationTimer> VerificationTimers { get; set; } = Enumerable.Empty<VerificationTimer>();

        public SmokeControlVerification(
            ClientLocalEventCache clientLocalEventCache,
            SystemConfiguration systemConfiguration,
            IMatrixDataCache matrixDataCache)
        {
            ClientLocalEventCache = clientLocalEventCache;
            SystemConfiguration = systemConfiguration;
            MatrixDataCache = matrixDataCache;
        }

        private ClientLocalEventCache ClientLocalEventCache { get; }
        private SystemConfiguration SystemConfiguration { get; }
        private IMatrixDataCache MatrixDataCache { get; }

        public void Reset(ISmokeControlIcon icon)
        {
            // A normal-state event is posted on every reset, whether or not trouble was raised
            // before.
            CreateTroubleEvent(icon, EvntPlEnumState.EvntPlEnum_At_Normal);
            VerificationTimers = VerificationTimers.Where(t => t.Icon.Id != icon.Id).ToList();
        }

        public IDisposable Run()
        {
            // Poll receives the loop body and 1000; disposing the returned value is how callers
            // stop polling.
            return TaskHelpers.Poll(() =>
            {
                // Iterates over a snapshot because Reset replaces VerificationTimers inside the
                // loop.
                foreach (var timer in VerificationTimers.ToList())
                {
                    if (timer.IsVerified)
                    {
                        Reset(timer.Icon);
                    }
                    else if (timer.IsExpired && !timer.HasTrouble)
                    {
                        // HasTrouble makes the trouble event post once per timer, not on every
                        // poll after expiry.
                        timer.HasTrouble = true;
                        CreateTroubleEvent(timer.Icon, EvntPlEnumState.EvntPlEnum_At_Trouble);
                    }
                }
            }, 1000);
        }

        public void VerifyOn(ISmokeControlIcon icon)
        {
            Reset(icon);
            if (!icon.IsOnVerified)
            {
                // The timeout from the cache is in seconds. With 30, trouble is raised on the
                // first poll more than 30 seconds after this call if IsOnVerified is still false.
                VerificationTimers = VerificationTimers.Concat(new VerificationTimer(icon, VerificationType.On, MatrixDataCache.SmokeControlTimeout));
            }
        }

        public void VerifyOff(ISmokeControlIcon icon)
        {
            Reset(icon);
            if (!icon.IsOffVerified)
            {
                VerificationTimers = VerificationTimers.Concat(new VerificationTimer(icon, VerificationType.Off, MatrixDataCache.SmokeControlTimeout));
            }
        }

        private void CreateTroubleEvent(ISmokeControlIcon icon, EvntPlEnumState state)
        {
            // Trouble and normal events share the status, device type and texts; only the state
            // differs.
            ClientLocalEventCache.Add(new ClientLocalEvent(
                GetVerificationDeviceAddresss(icon),
                DeviceType.Clock,
                VerificationTroubleStatus,
                state,
                "Verification Timer".Translate(11026),
                "Smoke control verification timer expired".Translate(11027),
                ""
            ));
        }

        public static string GetVerificationDeviceAddresss(ISmokeControlIcon icon)
        {
            return icon.Caption + " " + "Verification".Translate(3624);
        }

        public string GetTroubleEventKey(ISmokeControlIcon icon)
        {
            // Uses the local node key plus the same caption-based address and trouble status that
            // CreateTroubleEvent posts.
            return Event.GetKey(Device.GetKey(SystemConfiguration.LocalNodeKey, SmokeControlVerification.GetVerificationDeviceAddresss(icon)), VerificationTroubleStatus);
        }

        private sealed class VerificationTimer
        {
            public VerificationTimer(ISmokeControlIcon icon, VerificationType verificationType, int timeout)
            {
                Icon = icon;
                VerificationType = verificationType;
                Expiration = DateTime.Now.AddSeconds(timeout);
            }

            private DateTime Expiration { get; }
            private VerificationType VerificationType { get; }
            public ISmokeControlIcon Icon { get; }
            public bool IsExpired => DateTime.Now > Expiration;
            /// <summary>
            /// Only the verified flag matching the timer's type counts; an On timer ignores
            /// IsOffVerified.
            /// </summary>
            public bool IsVerified => (Icon.IsOnVerified && VerificationType == VerificationType.On) || (Icon.IsOffVerified && VerificationType == VerificationType.Off);
            public bool HasTrouble { get; set; }
        }

        private enum VerificationType
        {
            On,
            Off,
        }
    }
}
