// Stand-in for the kernel's NFN audio client and the PC's audio devices (a device): it pages no panel
// and plays no sound. Start succeeds with no audio driver; a file given to the speaker counts as
// played and is reported done on the next Service; the page microphone reports no trouble.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Matrix.Common.SystemAudio;

namespace Matrix.Common
{
    public sealed class NfnAudioClient : IDisposable
    {
        /// <summary>The audio zones of a network.</summary>
        public const int NetworkZoneCount = 1000;

        public NfnAudioClient()
        {
            SystemAudio = new SystemAudioDevices(new SystemSpeaker(DonePlaying));
        }

        public event EventHandler<string> AudioDonePlaying;

        public event EventHandler<bool> MicrophoneTroubleChange;

        public bool IsInitialized { get; private set; }

        public SystemAudioDevices SystemAudio { get; }

        private ConcurrentQueue<string> DonePlaying { get; } = new ConcurrentQueue<string>();

        /// <summary>The number the kernel pages a PAM point by: here the digits of its address.</summary>
        public static uint GetDSNumFromPamPointAddress(string address)
        {
            return uint.Parse(new string(address.Where(char.IsDigit).ToArray()));
        }

        public bool Start()
        {
            IsInitialized = true;
            return true;
        }

        /// <summary>Reports, on the calling thread, the files done playing since the last call.</summary>
        public void Service()
        {
            while (DonePlaying.TryDequeue(out var file))
                AudioDonePlaying?.Invoke(this, file);
        }

        /// <summary>Watches the page microphone (audio page mode); there is none here.</summary>
        public void SetMicrophoneMonitoring(bool isMonitored)
        {
        }

        public void Dispose()
        {
            IsInitialized = false;
        }
    }
}

namespace Matrix.Common.SystemAudio
{
    /// <summary>The PC's audio: its speakers, and whether a driver for page audio is there.</summary>
    public sealed class SystemAudioDevices
    {
        internal SystemAudioDevices(SystemSpeaker speaker)
        {
            Speaker = speaker;
        }

        public bool HasAudioDriver => false;

        public SystemSpeaker Speaker { get; }
    }

    /// <summary>The PC's speakers.</summary>
    public sealed class SystemSpeaker
    {
        private readonly ConcurrentQueue<string> donePlaying;

        internal SystemSpeaker(ConcurrentQueue<string> donePlaying)
        {
            this.donePlaying = donePlaying;
        }

        /// <summary>Turns the right channel, which carries the page microphone, on or off.</summary>
        public void IsRightChannelEnabled(bool isEnabled)
        {
        }

        /// <summary>Takes a file to play; false when there is no such file.</summary>
        public bool Play(string filePath)
        {
            if (!File.Exists(filePath))
                return false;
            donePlaying.Enqueue(filePath);
            return true;
        }

        public void StopPlaying()
        {
        }
    }
}
