// Stand-in for the kernel's NFN audio client and the PC's audio devices (a device): it pages no panel
// and plays no sound. Start succeeds and an audio driver is reported; a file given to the speaker counts as
// played and is reported done on the next Service; the page microphone reports no trouble and records
// silence. A page is recorded in Sent and starts connecting to gateways that never answer; stopping it
// terminates it. Connection states, pre-emptions and DVC states handed in through Deliver (a test does
// that) are raised on the next Service.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Matrix.Common.Interop.LdcAoaKernel;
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

        public event EventHandler<ConnectionState> ConnectionStateChange;

        public event EventHandler<NfnAudioPreemptionEventArgs> AudioPreemption;

        public event EventHandler<NfnAudioDvcStateEventArgs> DvcStateChange;

        public bool IsInitialized { get; private set; }

        public bool IsMicrophoneMonitored { get; private set; }

        public SystemAudioDevices SystemAudio { get; }

        /// <summary>The paging calls made so far, oldest first.</summary>
        public IEnumerable<SentCommand> Sent => sent;

        private ConcurrentQueue<string> DonePlaying { get; } = new ConcurrentQueue<string>();

        private readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();

        private readonly ConcurrentQueue<SentCommand> sent = new ConcurrentQueue<SentCommand>();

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

        /// <summary>
        /// Reports, on the calling thread, the files done playing and what was delivered since the
        /// last call.
        /// </summary>
        public void Service()
        {
            while (DonePlaying.TryDequeue(out var file))
                AudioDonePlaying?.Invoke(this, file);
            while (pending.TryDequeue(out var raise))
                raise();
        }

        /// <summary>Watches the page microphone (audio page mode); there is none here.</summary>
        public void SetMicrophoneMonitoring(bool isMonitored)
        {
            IsMicrophoneMonitored = isMonitored;
        }

        /// <summary>Queues a connection state of the page for the next Service.</summary>
        public void Deliver(ConnectionState state) => pending.Enqueue(() => ConnectionStateChange?.Invoke(this, state));

        /// <summary>Queues a pre-emption of the page for the next Service.</summary>
        public void Deliver(NfnAudioPreemptionEventArgs preemption) => pending.Enqueue(() => AudioPreemption?.Invoke(this, preemption));

        /// <summary>Queues a DVC state change for the next Service.</summary>
        public void Deliver(NfnAudioDvcStateEventArgs dvcState) => pending.Enqueue(() => DvcStateChange?.Invoke(this, dvcState));

        /// <summary>Makes the next page play the file count times instead of the page microphone.</summary>
        public void SetPageFile(string file, int count) => Record(nameof(SetPageFile), file, count);

        /// <summary>Pages the PAM points and zones of the networks from a DVC input.</summary>
        public void StartDirectPage(int inputNumber, int priority, int inputType, IEnumerable<Network> networks, IEnumerable<PamPoint> pamPoints, IEnumerable<Zone> zones) =>
            StartPage(nameof(StartDirectPage), inputNumber, priority, inputType, networks.ToArray(), pamPoints.ToArray(), zones.ToArray());

        /// <summary>Plays the sequence of the PAM points in the zones of the networks.</summary>
        public void StartSequencePage(int priority, IEnumerable<Network> networks, IEnumerable<PamPoint> pamPoints, IEnumerable<Zone> zones) =>
            StartPage(nameof(StartSequencePage), priority, networks.ToArray(), pamPoints.ToArray(), zones.ToArray());

        /// <summary>Pages the DVC nodes and zones of the networks from a DVC input.</summary>
        public void StartSelectivePage(int inputNumber, int priority, int inputType, IEnumerable<Network> networks, IEnumerable<Dvc> nodes, IEnumerable<Zone> zones) =>
            StartPage(nameof(StartSelectivePage), inputNumber, priority, inputType, networks.ToArray(), nodes.ToArray(), zones.ToArray());

        /// <summary>Ends the page; its session terminates on the next Service.</summary>
        public void StopPaging()
        {
            Record(nameof(StopPaging));
            Deliver(ConnectionState.CsTerminate);
        }

        private void StartPage(string name, params object[] arguments)
        {
            Record(name, arguments);
            Deliver(ConnectionState.CsConnecting);
        }

        private void Record(string name, params object[] arguments) => sent.Enqueue(new SentCommand(name, arguments));

        public void Dispose()
        {
            IsInitialized = false;
        }
    }

    /// <summary>A page pre-empted on a node, by a force, a DVC or (elapsed) another workstation at IPAddress.</summary>
    public sealed class NfnAudioPreemptionEventArgs : EventArgs
    {
        public PreemptionType PreemptionType { get; set; }

        public int Network { get; set; }

        public int Node { get; set; }

        public string IPAddress { get; set; }
    }

    /// <summary>The state of a node's DVC: IsTrouble null when not known.</summary>
    public sealed class NfnAudioDvcStateEventArgs : EventArgs
    {
        public int Network { get; set; }

        public int Node { get; set; }

        public bool? IsTrouble { get; set; }
    }
}

namespace Matrix.Common.SystemAudio
{
    /// <summary>The PC's audio: its speakers and microphone, and whether a driver for page audio is there.</summary>
    public sealed class SystemAudioDevices
    {
        internal SystemAudioDevices(SystemSpeaker speaker)
        {
            Speaker = speaker;
        }

        public bool HasAudioDriver => true;

        public SystemSpeaker Speaker { get; }

        public SystemMicrophone Microphone { get; } = new SystemMicrophone();
    }

    /// <summary>The PC's microphone: it records silence.</summary>
    public sealed class SystemMicrophone
    {
        /// <summary>Starts recording into the file (an empty recording here).</summary>
        public void Record(string filePath)
        {
            File.WriteAllBytes(filePath, new byte[0]);
        }

        public void StopRecording()
        {
        }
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
