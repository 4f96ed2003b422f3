/*
 * Works out which reset actions the logged-in user may take and sends one reset per node that has
 * an actionable offnormal event. Mode starts from the user's permission and the NFN configuration
 * and then takes any flags added by registered modifiers. It is recomputed whenever the user
 * changes or a modifier reports a change, and Dispose detaches from the modifiers and the user
 * subscription.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.Workstation.Commands
{
    internal sealed class SystemResetCommander
    {
        private ICollection<ISystemResetModeModifier> ModeModifiers { get; } = new List<ISystemResetModeModifier>();

        private SystemResetMode _mode;

        public SystemResetCommander(
            IUserLoginService userLoginService,
            IClientController clientTransport,
            SystemConfiguration systemConfiguration,
            IMatrixDataCache matrixDataCache,
            CommandLogger commandLogger
        )
        {
            UserLoginService = userLoginService;
            ClientTransport = clientTransport;
            SystemConfiguration = systemConfiguration;
            MatrixDataCache = matrixDataCache;
            CommandLogger = commandLogger;

            // The subscription is kept so that Dispose can end it.
            UserSubscription = UserLoginService.UserChanged.Subscribe(_ => Mode = GetMode());

            Mode = GetMode();
        }

        public event EventHandler ModeChanged;

        private IUserLoginService UserLoginService { get; }
        private IClientController ClientTransport { get; }
        private SystemConfiguration SystemConfiguration { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private CommandLogger CommandLogger { get; }
        private IDisposable UserSubscription { get; }

        public SystemResetMode Mode
        {
            get => _mode;
            set => ObjectExtensions.SetField(ref _mode, value, () => ModeChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Recomputes Mode with the new modifier included before subscribing to that modifier's
        /// Changed event.
        /// </summary>
        public void AddModifier(ISystemResetModeModifier modifier)
        {
            ModeModifiers.Add(modifier);
            Mode = GetMode();
            modifier.Changed += OnModeModifierChanged;
        }

        public void Dispose()
        {
            ModeModifiers.ForEach(mm => mm.Changed -= OnModeModifierChanged);
            UserSubscription.Dispose();
        }

        /// <summary>
        /// Without reset permission the result is None and the modifiers are not asked. Otherwise
        /// Panel is set, with FieldDevices for a single-NFN system or Nac for any other, and each
        /// modifier's flags are combined in. Example: single NFN with one modifier returning
        /// MassNotification gives Panel, FieldDevices and MassNotification.
        /// </summary>
        private SystemResetMode GetMode()
        {
            if (!UserLoginService.User.Permissions.CanReset)
            {
                return SystemResetMode.None;
            }

            var modeFlags = SystemResetMode.Panel | (SystemConfiguration.IsSingleNfn ? SystemResetMode.FieldDevices : SystemResetMode.Nac);

            foreach (var modifier in ModeModifiers)
            {
                modeFlags |= modifier.GetModifier();
            }

            return modeFlags;
        }

        public void Reset()
        {
            // Copies the filtered events to a list before any command is sent.
            var events = MatrixDataCache.Events.Where(HasActionableOffnormalEvent).ToList();
            var ackedNodeKeys = new HashSet<string>();

            foreach (var e in events)
            {
                // Sends one reset per node key and skips later events on a node already reset.
                if (ackedNodeKeys.Add(e.Node.Key))
                {
                    // The base mode never sets MassNotification, so it comes only from a modifier;
                    // when it is present the reset carries MassNotificationAlarmHigh, and
                    // otherwise zero.
                    var ackMassMotification = Mode.HasFlag(SystemResetMode.MassNotification) ? Status.MassNotificationAlarmHigh : 0;
                    CommandLogger.Log("Command '%1' sent by user %2".Translate("Reset".Translate(), UserLoginService.User.NameFml), e.Node);
                    ClientTransport.Reset(e.Network.Address, e.Node.Address, ackMassMotification);
                }
            }
        }

        /// <summary>
        /// Excludes unmonitored, normal and advise events, and any event on a gateway node.
        /// </summary>
        private static bool HasActionableOffnormalEvent(IEvent e)
            => e.IsMonitored && e.IsOffnormal && !e.IsAdvise && e.Node.NodeType.Id != NodeType.Gateway;

        private void OnModeModifierChanged(object sender, EventArgs e)
        {
            Mode = GetMode();
        }
    }
}
