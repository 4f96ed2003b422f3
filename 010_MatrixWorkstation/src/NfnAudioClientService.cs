/*
 * Starts the audio client; when start succeeds, it services the client every 200 ms and relays its
 * done-playing and microphone trouble events as this service's own events. It also sets microphone
 * monitoring and the speaker's right channel from the audio page mode. If start fails, nothing is
 * polled and neither event is raised.
 */
using System;

using Matrix.Common;
using Matrix.Common.SystemAudio;

namespace Matrix.Workstation
{
    internal sealed class NfnAudioClientService : IDisposable
    {
        public NfnAudioClientService(NfnAudioClient nfnAudioClient, KeyPermissions keyPermissions)
        {
            KeyPermissions = keyPermissions;
            NfnAudioClient = nfnAudioClient;

            if (NfnAudioClient.Start())
            {
                // Audio page mode requires both the UL audio page permission and an audio driver.
                var isAudioPageMode = KeyPermissions.CanUlAudioPage && NfnAudioClient.SystemAudio.HasAudioDriver;

                PollingTask = TaskHelpers.Poll(NfnAudioClient.Service, 200);

                NfnAudioClient.AudioDonePlaying += (sender, file) => { AudioDonePlaying?.Invoke(this, file); };
                NfnAudioClient.SetMicrophoneMonitoring(isAudioPageMode);
                NfnAudioClient.SystemAudio.Speaker.IsRightChannelEnabled(!isAudioPageMode); // because it controls the page mic.

                NfnAudioClient.MicrophoneTroubleChange += (sender, e) => { MicrophoneTrouble?.Invoke(this, e); };
            }
        }

        public event EventHandler<string> AudioDonePlaying;

        public event EventHandler<bool> MicrophoneTrouble;

        private KeyPermissions KeyPermissions { get; }

        private NfnAudioClient NfnAudioClient { get; }

        private IDisposable PollingTask { get; }

        public bool IsInitialized => NfnAudioClient.IsInitialized;

        public SystemSpeaker SystemSpeakers => NfnAudioClient.SystemAudio.Speaker;

        public bool HasAudioDriver => NfnAudioClient.SystemAudio.HasAudioDriver;

        public void Dispose()
        {
            // PollingTask is null when start failed, hence the null check; the client is disposed
            // either way.
            PollingTask?.Dispose();
            NfnAudioClient.Dispose();
        }
    }
}
