/*
 * Works out which silence actions the logged-in user may take and sends one silence command per
 * node that has an actionable offnormal event. Mode is recomputed on gateway audio-control changes
 * and on user changes, and Dispose releases both subscriptions. Silence logs each command with the
 * user's name before passing it to the client transport.
 */
using Matrix.Common;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;
using Prism.Mvvm;
using System;
using System.Linq;

namespace Matrix.Workstation.Commands
{
    internal sealed class SystemSilenceCommander
    {
        public SystemSilenceCommander(
            IEventAggregator eventAggregator,
            IUserLoginService userLoginService,
            IClientController clientTransport,
            SystemConfiguration systemConfiguration,
            IMatrixDataCache matrixDataCache,
            CommandLogger commandLogger
        )
        {
            EventAggregator = eventAggregator;
            UserLoginService = userLoginService;
            ClientTransport = clientTransport;
            SystemConfiguration = systemConfiguration;
            MatrixDataCache = matrixDataCache;
            CommandLogger = commandLogger;

            // Audio control affects the Partial flag, so a change there recomputes Mode.
            AudioSubscription = EventAggregator.GetEvent<NfnGatewayAudioControlChangeEvent>()
                .Subscribe(_ => Mode = GetMode());

            UserSubscription = UserLoginService.UserChanged.Subscribe(_ => Mode = GetMode());

            Mode = GetMode();
        }

        public event EventHandler ModeChanged;

        private IEventAggregator EventAggregator { get; }
        private IUserLoginService UserLoginService { get; }
        private IClientController ClientTransport { get; }
        private SystemConfiguration SystemConfiguration { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private CommandLogger CommandLogger { get; }
        private IDisposable AudioSubscription { get; }
        private IDisposable UserSubscription { get; }

        private SystemSilenceMode _mode;
        public SystemSilenceMode Mode
        {
            get => _mode;
            set => ObjectExtensions.SetField(ref _mode, value, () => ModeChanged?.Invoke(this, EventArgs.Empty));
        }

        public void Dispose()
        {
            UserSubscription?.Dispose();
            AudioSubscription?.Dispose();
        }

        /// <summary>
        /// Without silence permission the result is None. Otherwise Panel is set, with FieldDevices
        /// for a single-NFN system or Nac for any other, plus Partial when mass notification is
        /// active and this client lacks mass-notification audio control. Unlike the acknowledge
        /// rule, Partial here doesn't depend on the system being single-NFN.
        /// </summary>
        private SystemSilenceMode GetMode()
        {
            if (!UserLoginService.User.Permissions.CanSilence)
            {
                return SystemSilenceMode.None;
            }

            var modeFlags = SystemSilenceMode.Panel
                | (SystemConfiguration.IsSingleNfn ? SystemSilenceMode.FieldDevices : SystemSilenceMode.Nac);

            if (MatrixDataCache.MassNotificationMode != Common.MassNotificationMode.None &&
                !ClientTransport.HasMassNotificationAudioControl)
            {
                modeFlags |= SystemSilenceMode.Partial;
            }

            return modeFlags;
        }

        /// <summary>
        /// Takes a snapshot of the events, then silences each node once. Example: a node with three
        /// offnormal events gets one command and one log entry.
        /// </summary>
        public void Silence()
        {
            var events = MatrixDataCache.Events.Where(HasActionableOffnormalEvent).ToList();
            var silencedNodeKeys = new System.Collections.Generic.HashSet<string>();

            foreach (var e in events)
            {
                if (silencedNodeKeys.Add(e.Node.Key))
                {
                    CommandLogger.Log("Command '%1' sent by user %2".Translate("Silence".Translate(), UserLoginService.User.NameFml), e.Node);
                    ClientTransport.Silence(e.Network.Address, e.Node.Address);
                }
            }
        }

        /// <summary>
        /// Uses the same filter as the reset path: monitored, offnormal, not an advise event and
        /// not on a gateway node.
        /// </summary>
        private static bool HasActionableOffnormalEvent(IEvent e) =>
            e.IsMonitored && e.IsOffnormal && !e.IsAdvise && e.Node.NodeType.Id != Common.Db.NodeType.Gateway;
    }
}
