using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.TextPaging
{
    /// <summary> Configuration. </summary>
    /// <seealso cref="T:Matrix.Workstation.TextPaging.IConfiguration"/>
    internal sealed class Configuration : IConfiguration
    {
        /// <summary> Initializes a new instance of the <see cref="Configuration" /> class. </summary>
        /// <param name="workstationData"> Information describing the workstation. </param>
        /// <param name="matrixDataCache"> Cache the matrix data belongs to. </param>
        public Configuration(WorkstationData workstationData, IMatrixDataCache matrixDataCache)
        {
            WorkstationData = workstationData;
            MatrixDataCache = matrixDataCache;
        }

        private WorkstationData WorkstationData { get; }

        private IMatrixDataCache MatrixDataCache { get; }

        /// <inheritdoc />
        public bool IsEnabled => WorkstationData.EnableEmailsPagers && WorkstationData.TapPagers.Any(p => !p.Disabled);

        /// <inheritdoc />
        public int DialingDelay => WorkstationData.TapPagerModem?.DialingDelay ?? 10;

        /// <inheritdoc />
        public int RetryCount => WorkstationData.TapPagerModem?.RetryCount ?? 2;

        /// <inheritdoc />
        public int RetryDelay => WorkstationData.TapPagerModem?.RetryDelay ?? 10;

        /// <inheritdoc />
        public int TimeOut => WorkstationData.TapPagerModem?.TimeOut ?? 90;

        /// <inheritdoc />
        public int MaxPerCall => 10;

        /// <inheritdoc />
        public int MaximumPagesPerEvent
        {
            get
            {
                // Dspmsn.c limits to 5 pagers.
                return MatrixDataCache.MassNotificationMode != MassNotificationMode.NONE ? 5 : int.MaxValue;
            }
        }

        /// <inheritdoc />
        public IEnumerable<TapPager> Pagers => WorkstationData.TapPagers;

        /// <inheritdoc />
        public MonitoringProfile GetMonitoringProfile(int id)
        {
            return MatrixDataCache.GetMonitoringProfile(id);
        }

        /// <inheritdoc />
        public IOutputFormat GetOutputFormat(string name)
        {
            return WorkstationData.GetOutputFormat(name);
        }

        /// <summary> Monitors for changes to the configuration. </summary>
        /// <param name="workstationData"> Information describing the workstation. </param>
        /// <param name="transport">       The transport. </param>
        /// <param name="configuration">   The configuration. </param>
        /// <returns> An IDisposable. </returns>
        public static IDisposable MonitorChanges(
            WorkstationData workstationData,
            ITransport transport,
            IConfiguration configuration)
        {
            // Every pager change reconfigures the transport, which drops or reattaches its result
            // handler.
            return Observable.FromEventPattern(h => workstationData.TapPagerChanged += h, h => workstationData.TapPagerChanged -= h)
                .Subscribe(_ => transport.Configure(configuration));
        }

        /// <summary> Verify the configuration and log any mismatches. </summary>
        /// <param name="configuration"> The configuration. </param>
        /// <param name="logger">        The logger. </param>
        public static void Verify(IConfiguration configuration, ILogger logger)
        {
            // Dspmsn.c limits to 5 pagers.
            if (configuration.Pagers.Count(e => !e.Disabled) > configuration.MaximumPagesPerEvent)
            {
                logger.Log(@"Only five pagers can be enabled when mass notification mode is enabled.".Translate(10394));
            }
        }
    }
}
