/*
 * Exposes a workstation's email settings by reading the current EmailServer record on each access,
 * so the values follow any change to it and are null (or a default) while no server is set. The
 * per-event email cap comes from the data cache's mass notification mode. MonitorChanges
 * re-applies this same Configuration to a transport whenever EmailServerChanged fires. Verify logs
 * a warning when more addresses are enabled than that cap allows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.Email
{
    internal sealed class Configuration
    {
        public Configuration(WorkstationData workstationData, IMatrixDataCache matrixDataCache)
        {
            WorkstationData = workstationData;
            MatrixDataCache = matrixDataCache;
        }

        private WorkstationData WorkstationData { get; }

        private IMatrixDataCache MatrixDataCache { get; }

        public string Username => WorkstationData.EmailServer?.Username;

        public string Password => WorkstationData.EmailServer?.Password;

        public bool IsSsl => WorkstationData.EmailServer?.IsSsl ?? false;

        /// <summary>
        /// With no EmailServer the port falls back to 25.
        /// </summary>
        public int Port => WorkstationData.EmailServer?.Port ?? 25;

        public string SmtpServer => WorkstationData.EmailServer?.SmtpServer;

        public string SubjectLine => WorkstationData.EmailServer?.SubjectLine;

        public string ReturnAddress => WorkstationData.EmailServer?.ReturnAddress;

        /// <summary>
        /// A missing EmailServer makes SmtpServer null, so email stays off even when the
        /// workstation flag is set.
        /// </summary>
        public bool IsEnabled => WorkstationData.EnableEmailsPagers && SmtpServer != null;

        public int MaximumEmailsPerEvent
        {
            get
            {
                // Any mode other than Default caps sending at 5; Default returns int.MaxValue,
                // which in effect means no cap.
                if (MatrixDataCache.MassNotificationMode != MassNotificationMode.Default)
                {
                    return 5;
                }
                else
                {
                    return int.MaxValue;
                }
            }
        }

		public bool IsNormalEventEmailed => WorkstationData.EmailNormalEvents;

		public IEnumerable<Common.Db.Email> EmailAddresses => WorkstationData.Emails;

        public MonitoringProfile GetMonitoringProfile(int id)
        {
            return MatrixDataCache.GetMonitoringProfile(id);
        }

        public IOutputFormat GetOutputFormat(string name)
        {
            return WorkstationData.GetOutputFormat(name);
        }

        public static IDisposable MonitorChanges(WorkstationData workstationData, ITransport transport,
            Configuration configuration)
        {
            // The handler is attached on Subscribe and detached when the returned IDisposable is
            // disposed.
            return Observable.FromEventPattern(h => workstationData.EmailServerChanged += h,
                                               h => workstationData.EmailServerChanged -= h)
                             .Subscribe(_ => transport.Configure(configuration));
        }

        public static void Verify(Configuration configuration, ILogger logger)
        {
            // Only addresses not marked Disabled count: with 6 enabled in a mass mode, 6 > 5 logs
            // the warning, whose text names the same limit of five.
            if (configuration.EmailAddresses.Count(e => !e.Disabled) > configuration.MaximumEmailsPerEvent)
            {
                logger.Log("Only five emails can be enabled when mass notification mode is enabled.".Translate(10393));
            }
        }
    }
}
