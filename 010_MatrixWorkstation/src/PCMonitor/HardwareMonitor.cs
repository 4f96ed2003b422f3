/*
 * Reports the PC's fan and CPU temperature trouble states as client local events. Run sends both
 * current states at once, then subscribes to each change event and resends the matching state. The
 * returned disposable removes both subscriptions. The private extensions turn a trouble flag into
 * a translated event for the given host name.
 */
namespace Matrix.Workstation.PCMonitor
{
    using System;
    using System.Linq;
    using System.Reactive.Linq;
    using Matrix.Common;
    using Matrix.Common.Db;
    using Matrix.Common.Interop.LdcSharedKernel;
    using Matrix.Workstation.Client;
    using static Matrix.Common.TranslatorExtensions;

    internal static class HardwareMonitor
    {
        public static IDisposable Run(PCHealth pcHealth, ClientLocalEventCache clientLocalEventCache, string localHostName)
        {
            // The current states are sent before subscribing, so the cache reflects them even if
            // no change event ever fires.
            clientLocalEventCache.SendFanEvent(localHostName, pcHealth.HasFanTrouble);
            clientLocalEventCache.SendTemperatureEvent(localHostName, pcHealth.HasTemperatureTrouble);

            var subscriptions = new[]
            {
                Observable.FromEventPattern(h => pcHealth.HasFanTroubleChanged += h, h => pcHealth.HasFanTroubleChanged -= h)
                          .Subscribe(_ => clientLocalEventCache.SendFanEvent(localHostName, pcHealth.HasFanTrouble)),
                Observable.FromEventPattern(h => pcHealth.HasTemperatureTroubleChanged += h, h => pcHealth.HasTemperatureTroubleChanged -= h)
                          .Subscribe(_ => clientLocalEventCache.SendTemperatureEvent(localHostName, pcHealth.HasTemperatureTrouble)),
            };

            // Subscriptions are disposed in the reverse of their creation order.
            return Disposable.Create(() => subscriptions.Reverse().ForEach(s => s.Dispose()));
        }

        private static void SendFanEvent(this ClientLocalEventCache source, string localHost, bool isOffnormal)
            => source.SendHardwareEvent("Fan", Translate("Fan on computer %1", 5909, new[] { localHost }), isOffnormal);

        private static void SendTemperatureEvent(this ClientLocalEventCache source, string localHost, bool isOffnormal)
            => source.SendHardwareEvent("Temp", Translate("CPU Temperature on computer %1", 5910, new[] { localHost }), isOffnormal);

        /// <summary>
        /// Fan and temperature events differ only in device name ("Fan" or "Temp") and description.
        /// Both use DeviceType.Fan and Status.Trouble. A true isOffnormal maps to EPLST_ABNORMAL
        /// and false to EPLST_NORMAL.
        /// </summary>
        private static void SendHardwareEvent(this ClientLocalEventCache source, string device, string deviceDescription, bool isOffnormal)
            => source.Add(new ClientLocalEvent(device, DeviceType.Fan, Status.Trouble, isOffnormal ? EvntPlEnumState.EPLST_ABNORMAL : EvntPlEnumState.EPLST_NORMAL, deviceDescription, string.Empty));
    }
}
