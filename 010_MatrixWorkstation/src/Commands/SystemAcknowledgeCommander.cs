/*
 * Decides which acknowledge actions the logged-in operator may take. It sends acknowledgements
 * either for the highest-priority unacknowledged event or, when block acknowledgement applies, for
 * every unacknowledged monitored event. The constructor subscribes to changes in the event list,
 * audio control, user, key permissions and workstation, and on each one recomputes Mode and raises
 * ModeChanged. Acknowledge checks the same rules again when it runs, then calls either
 * BlockAcknowledge or a single AcknowledgeEvent. Each acknowledgement records itself as the last
 * one sent and raises AcknowledgeSent before the client transport call.
 */
using Matrix.Common;
using Matrix.Workstation.Client;
using Matrix.Workstation.Users;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.Workstation.Commands
{
    internal sealed class SystemAcknowledgeCommander
    {
        private SystemAcknowledgeMode _mode;

        public SystemAcknowledgeCommander(
            MainEventListService mainEventListService,
            IEventAggregator eventAggregator,
            IUserLoginService userLoginService,
            IClientController clientTransport,
            SystemConfiguration systemConfiguration,
            WorkstationData workstationData,
            IMatrixDataCache matrixDataCache,
            Common.KeyPermissions keyPermissions
        )
        {
            MainEventListService = mainEventListService;
            EventAggregator = eventAggregator;
            UserLoginService = userLoginService;
            ClientTransport = clientTransport;
            SystemConfiguration = systemConfiguration;
            WorkstationData = workstationData;
            MatrixDataCache = matrixDataCache;
            KeyPermissions = keyPermissions;

            // Each of these sources can change the top event or a permission, so Mode is rebuilt
            // from scratch each time rather than adjusted.
            EventAggregator.GetEvent<HighestPriorityEventUpdateEvent>()
                .Subscribe(e => Mode = GetMode());

            EventAggregator.GetEvent<NfnGatewayAudioControlChangeEvent>()
                .Subscribe(_ => Mode = GetMode());

            EventAggregator.GetEvent<UserChangedEvent>()
                .SubscribeUi(_ => Mode = GetMode());

            EventAggregator.GetEvent<KeyPermissionsChangedEvent>()
                .Subscribe(_ => Mode = GetMode());

            WorkstationData.CanBlockAcknowledgeChanged += (sender, e) => Mode = GetMode();

            // Gives Mode an initial value so listeners read a valid mode before any event arrives.
            Mode = GetMode();
        }

        public event EventHandler ModeChanged;
        public event EventHandler AcknowledgeSent;

        private MainEventListService MainEventListService { get; }
        private IEventAggregator EventAggregator { get; }
        private IUserLoginService UserLoginService { get; }
        private IClientController ClientTransport { get; }
        private SystemConfiguration SystemConfiguration { get; }
        private WorkstationData WorkstationData { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private Common.KeyPermissions KeyPermissions { get; }
        /// <summary>
        /// The last event object sent, which Acknowledge uses to ignore a repeat on the same event.
        /// </summary>
        private IEvent LastAcknowledgedEvent { get; set; }

        public SystemAcknowledgeMode Mode
        {
            get => _mode;
            set => ObjectExtensions.SetField(ref _mode, value, () => ModeChanged?.Invoke(this, EventArgs.Empty));
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Builds a set of flags, and a user without local control is offered nothing. If the top
        /// event can be acknowledged, the result is Single, plus Block when the conditions below
        /// allow it, plus either Partial or Local. If it can't, only the global field flags are
        /// returned.
        /// </summary>
        private SystemAcknowledgeMode GetMode()
        {
            if (!UserLoginService.User.Permissions.HasLocalControl)
            {
                return SystemAcknowledgeMode.None;
            }

            var modeFlags = SystemAcknowledgeMode.None;

            var e = MainEventListService.HighestPriorityUnacknowledgedEvent;

            if (CanAcknowledge(e))
            {
                modeFlags = SystemAcknowledgeMode.Single;

                // Counts only an offnormal event with one of these three statuses, and such an
                // event never gets Block, so it is acknowledged on its own.
                var isEventMassNotificationAlarm = e.IsOffnormal && e.StatusId.In(Common.Db.Status.MassNotificationAlarmHigh, Common.Db.Status.MassNotificationAlarmLow, Common.Db.Status.FireAlarm);
                // Block needs either acknowledgement following the panel or block acknowledge
                // enabled on this workstation, and in both cases the key permission as well.
                if ((SystemConfiguration.AckFollowsPanel || WorkstationData.IsBlockAcknowledgeEnabled) && !isEventMassNotificationAlarm && KeyPermissions.CanBlockAcknowledge)
                {
                    modeFlags |= SystemAcknowledgeMode.Block;
                }

                // Partial and Local exclude each other. Partial applies in a single-NFN system
                // with mass notification active and no audio control; Local is set only when that
                // case fails and UL control is not permitted.
                if (SystemConfiguration.IsSingleNfn
                    && MatrixDataCache.MassNotificationMode != Common.MassNotificationMode.None
                    && !ClientTransport.HasMassNotificationAudioControl
                )
                {
                    modeFlags |= SystemAcknowledgeMode.Partial;
                } 
                else if (!KeyPermissions.CanUlControl)
                {
                    modeFlags |= SystemAcknowledgeMode.Local;
                }
            }
            else
            {
                // Example: a user with local control but no event that can be acknowledged gets
                // GlobalFieldAck when UL control is permitted, and otherwise GlobalField plus
                // GlobalAcknowledgable.
                modeFlags = KeyPermissions.CanUlControl
                    ? SystemAcknowledgeMode.GlobalFieldAck
                    : SystemAcknowledgeMode.GlobalField | SystemAcknowledgeMode.GlobalAcknowledgable;
            }

            return modeFlags;
        }

        /// <summary>
        /// Works from the current top event and a newly computed mode, not from the stored Mode.
        /// </summary>
        public void Acknowledge()
        {
            var e = MainEventListService.HighestPriorityUnacknowledgedEvent;

            if (!CanAcknowledge(e))
            {
                return;
            }

            // When acknowledgement does not follow the panel, a second call while the same event
            // object is still on top sends nothing; with AckFollowsPanel, every call goes through.
            if (!SystemConfiguration.AckFollowsPanel && ReferenceEquals(e, LastAcknowledgedEvent))
            {
                return;
            }

            var modeFlags = GetMode();

            // Block takes precedence, and when it is offered the single path is skipped.
            if (modeFlags.HasFlag(SystemAcknowledgeMode.Block))
            {
                BlockAcknowledge();
                return;
            }

            if (modeFlags.HasFlag(SystemAcknowledgeMode.Single))
            {
                AcknowledgeEvent(e, true);
            }
        }

        /// <summary>
        /// Acknowledges each monitored event not yet acknowledged by the client. A node's first
        /// event is sent with field acknowledgement allowed, and later events on that node are sent
        /// without it, or skipped under AckFollowsPanel. Example: events n1/a, n1/b and n2/c send
        /// a(true), b(false) and c(true), or only a and c under AckFollowsPanel.
        /// </summary>
        private void BlockAcknowledge()
        {
            var acknowledgedNodeKeys = new HashSet<string>();
            foreach (var anEvent in MainEventListService.MonitoredEvents.Where(e => !e.IsClientAcknowledged))
            {
                if (acknowledgedNodeKeys.Add(anEvent.Node.Key))
                {
                    AcknowledgeEvent(anEvent, true);
                }
                else if (!SystemConfiguration.AckFollowsPanel)
                {
                    AcknowledgeEvent(anEvent, false);
                }
            }
        }

        private void AcknowledgeEvent(IEvent e, bool allowFieldAck)
        {
            // The event is recorded and announced before the transport call, so AcknowledgeSent
            // listeners run first.
            LastAcknowledgedEvent = e;
            AcknowledgeSent?.Invoke(this, EventArgs.Empty);

            // Optional is always set. Required is added only for a node with control when UL
            // control is permitted, and CanFieldAck only on top of Required, when the user may
            // field-acknowledge and the caller allows it.
            var ackMode = Common.Interop.LdcClientKernel.ClientEnumAckMode.Optional;

            if (e.Node.HasControl && KeyPermissions.CanUlControl)
            {
                ackMode |= Common.Interop.LdcClientKernel.ClientEnumAckMode.Required;

                if (UserLoginService.User.Permissions.CanFieldAck && allowFieldAck)
                {
                    ackMode |= Common.Interop.LdcClientKernel.ClientEnumAckMode.CanFieldAck;
                }
            }

            var user = UserLoginService.User;
            // A missing user leaves the name placeholder empty, and the host name comes from the
            // system configuration.
            var comment = "ACKed by %1 on %2".Translate(user?.NameFml ?? string.Empty, SystemConfiguration.LocalHost);
            var ack = (int) ackMode;

            ClientTransport.Acknowledge(e.Network.Address, e.Node.Address, e.Device.Address, e.StatusId, (Common.Interop.LdcSharedKernel.EvntPlEnumState) e.StateId, comment, ack);
        }

        /// <summary>
        /// True only for a non-null event with valid key permissions, and then in one of two cases.
        /// Either the system is single-NFN, the user can field-acknowledge and UL control is
        /// permitted, or the system is not single-NFN and the user has local control.
        /// </summary>
        private bool CanAcknowledge(IEvent topEvent)
        {
            return topEvent != null && KeyPermissions.IsValid &&
                (SystemConfiguration.IsSingleNfn && UserLoginService.User.Permissions.CanFieldAck && KeyPermissions.CanUlControl
                || !SystemConfiguration.IsSingleNfn && UserLoginService.User.Permissions.HasLocalControl);
        }
    }
}
