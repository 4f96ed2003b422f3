/*
 * Gives NetLogic code one place to ask whether the feature is allowed (system configuration) or
 * enabled (workstation data), and to look devices up in the data cache.
 */
using System;
using Matrix.Common;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicConfiguration
    {
        public NetLogicConfiguration(SystemConfiguration systemConfiguration, IMatrixDataCache matrixDataCache, WorkstationData workstationData)
        {
            SystemConfiguration = systemConfiguration;
            MatrixDataCache = matrixDataCache;
            WorkstationData = workstationData;
            // Re-raises the workstation data's change event as IsEnabledChanged, with this object
            // as sender. The subscription is never removed here.
            WorkstationData.IsNetLogicEnabledChanged += (sender, e) => { IsEnabledChanged?.Invoke(this, EventArgs.Empty); };
        }

        /// <summary>Raised when IsEnabled changes.</summary>
        public event EventHandler IsEnabledChanged;

        private SystemConfiguration SystemConfiguration { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private WorkstationData WorkstationData { get; }

        /// <summary>
        /// IsAllowed and IsEnabled read their sources on every access, so they always reflect the
        /// current values rather than a cached copy.
        /// </summary>
        public bool IsAllowed => SystemConfiguration.AllowNetLogic;

        public IDevice GetDevice(string key)
        {
            return MatrixDataCache.GetDevice(key);
        }

        public bool IsEnabled => WorkstationData.IsNetLogicEnabled;
    }
}
