/*
 * Wires mass notification into the workstation when the data cache's mode is not None. Initialize
 * creates the NfnMassNotificationService, adds a system-reset modifier, mirrors the service's
 * fire-protection-suppressed flag onto the NfnAudioSystem, and registers the indicator view model.
 * Dispose detaches the flag handler and disposes the service.
 */
using Matrix.Common;
using Matrix.Workstation.Client;
using Matrix.Workstation.Commands;
using Matrix.Workstation.ViewModels;
using System;

namespace Matrix.Workstation
{
    internal sealed class NfnMassNotificationModule : IModule, IDisposable
    {
        public NfnMassNotificationModule(DataModule data, ModularizationModule modularization, CommandModule command, NfnAudioModule nfnAudio, ClientModule client)
        {
            Data = data;
            Modularization = modularization;
            Command = command;
            NfnAudio = nfnAudio;
            Client = client;
        }

        private DataModule Data { get; }

        private ModularizationModule Modularization { get; }

        private CommandModule Command { get; }

        private ClientModule Client { get; }

        private NfnAudioModule NfnAudio { get; }

        private NfnMassNotificationService MassNotification { get; set; }

        void IModule.Initialize()
        {
            // With mode None, MassNotification stays null and no view model is registered; Dispose
            // handles the null.
            if (Data.MatrixDataCache.MassNotificationMode == MassNotificationMode.None)
            {
                return;
            }

            MassNotification = new NfnMassNotificationService(Modularization.EventAggregator, Data.MatrixDataCache, Data.SystemConfiguration, Data.MstStatDb);
            // The reset commander exists only when acknowledge follows the panel (CommandModule).
            Command.SystemResetCommander?.AddModifier(new MassNotificationSystemResetModifier(Client.ClientTransport, MassNotification, Modularization.EventAggregator));
            // Subscribe first, then copy the current value once, so the audio system starts in
            // sync instead of waiting for the first change.
            MassNotification.IsFireProtectionSuppressedChange += OnIsFireProtectionSuppressedChange;
            NfnAudio.NfnAudioSystem.IsFireProtectionSuppressed = MassNotification.IsFireProtectionSuppressed;

            Modularization.ViewModelLocator.Register(new FireSuppressedIndicatorViewModel(MassNotification));
        }

        private void OnIsFireProtectionSuppressedChange(object sender, EventArgs e)
        {
            NfnAudio.NfnAudioSystem.IsFireProtectionSuppressed = MassNotification.IsFireProtectionSuppressed;
        }

        public void Dispose()
        {
            if (MassNotification != null)
            {
                // Detached before the service is disposed so the audio system no longer follows
                // its flag.
                MassNotification.IsFireProtectionSuppressedChange -= OnIsFireProtectionSuppressedChange;
            }

            MassNotification?.Dispose();
        }
    }
}
