/*
 * Works out which system-reset mode the mass-notification side needs and raises Changed whenever
 * that answer may have moved, so that listeners can call GetModifier again. Changed is raised in
 * two cases: when the notification service reports a change in its reset-required flag, and when a
 * gateway audio-control change event is published through the event aggregator.
 */
using Matrix.Workstation.Client;
using Matrix.Workstation.Commands;
using System;

namespace Matrix.Workstation
{
    sealed class MassNotificationSystemResetModifier : ISystemResetModeModifier
    {
        public MassNotificationSystemResetModifier(IClientController client, NfnMassNotificationService nfnMassNotificationService, IEventAggregator eventAggregator)
        {
            Client = client;
            NfnMassNotificationService = nfnMassNotificationService;
            NfnMassNotificationService.IsMassNotificationResetRequiredChange += (sender, e) => Changed?.Invoke(this, e);

            eventAggregator.GetEvent<NfnGatewayAudioControlChangeEvent>()
                .Subscribe(_ => Changed?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler Changed;

        IClientController Client { get; }

        NfnMassNotificationService NfnMassNotificationService { get; }

        /// <summary>
        /// The flags are combined with OR. Lacking mass-notification audio control adds Partial,
        /// and a pending mass-notification reset adds MassNotification. With neither, None is
        /// returned; with both, the result is Partial | MassNotification.
        /// </summary>
        public SystemResetMode GetModifier()
        {
            var modifier = SystemResetMode.None;

            if (!Client.HasMassNotificationAudioControl)
            {
                modifier |= SystemResetMode.Partial;
            }

            if (NfnMassNotificationService.IsMassNotificationResetRequired)
            {
                modifier |= SystemResetMode.MassNotification;
            }

            return modifier;
        }
    }
}
