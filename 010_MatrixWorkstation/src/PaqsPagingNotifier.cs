/*
 * Drives one audio page for a single audio group through NfnAudioClient. Record and StopRecording
 * capture the microphone to the workstation's recorded audio file, Page starts a direct, sequence
 * or selective page depending on the group type, and StopPaging ends it. Progress arrives through
 * the client's connection-state, preemption and DVC-state events, each queued onto the WPF
 * dispatcher at ApplicationIdle. These handlers update status text and the system's
 * ActiveAudioGroup and IsAttemptingPage, and they collect NfnAudioPageError entries that PageEnded
 * delivers when the session terminates. PlayRecording previews the recorded file through the
 * shared audio player, which stays locked until EndPreview unlocks it.
 */
using Matrix.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Interop = Matrix.Common.Interop;

namespace Matrix.Workstation
{
    /// <summary>
    /// One instance serves one AudioGroup; the group's targets, type, priority and input number are
    /// read again at each Page call.
    /// </summary>
    internal sealed class NfnAudioPagingService : IDisposable
    {
        /// <summary>
        /// Cleared at the start of every Page; the same list object is handed to PageEnded, so a
        /// handler that keeps Errors sees it emptied by the next Page.
        /// </summary>
        private List<NfnAudioPageError> PagingErrors { get; } = new List<NfnAudioPageError>();

        public NfnAudioPagingService(NfnAudioClient nfnAudioClient, IMatrixDataCache matrixDataCache, NfnAudioSystem nfnAudioSystem, NfnAudioGroup audioGroup, IMatrixFileSystem fileSystem, NfnAudioClientAudioPlayer audioPlayer, WorkstationData workstationData)
        {
            NfnAudioClient = nfnAudioClient;
            MatrixDataCache = matrixDataCache;
            NfnAudioSystem = nfnAudioSystem;
            AudioGroup = audioGroup;
            AudioPlayer = audioPlayer;
            WorkstationData = workstationData;
            // Taken once here; the preview turns monitoring off and back on only when this was
            // true at construction.
            IsMicrophoneMonitored = nfnAudioClient.IsMicrophoneMonitored;

            // These handlers stay attached until Dispose and react to every page this instance
            // starts.
            NfnAudioClient.AudioPreemption += OnAudioPreemption;
            NfnAudioClient.ConnectionStateChange += OnConnectionStateChange;
            NfnAudioClient.DvcStateChange += OnDvcStateChange;

            // The same path is written by Record, sent by Page when fromFile is true, and played
            // by PlayPreview.
            TemporaryAudioFile = fileSystem.LiveData.WorkstationRecordedAudioFile;
        }

        private NfnAudioClient NfnAudioClient { get; }

        private IMatrixDataCache MatrixDataCache { get; }

        private NfnAudioSystem NfnAudioSystem { get; }

        private WorkstationData WorkstationData { get; }

        private NfnAudioGroup AudioGroup { get; }

        private NfnAudioClientAudioPlayer AudioPlayer { get; }

        private bool IsMicrophoneMonitored { get; }

        public event EventHandler<NfnAudioPageErrorsEventArgs> PageEnded;

        public event EventHandler RecordingPlaybackEnded;

        public event EventHandler<string> PageStatusUpdate;

        private string TemporaryAudioFile { get; }

        public void Record()
        {
            NfnAudioClient.SystemAudio.Microphone.Record(TemporaryAudioFile);
        }

        public void StopRecording()
        {
            NfnAudioClient.SystemAudio.Microphone.StopRecording();
        }

        public void SetPagingFile(string file, int count)
        {
            // Sets any file and repeat count on the client; Page replaces it with the recorded
            // file when called with fromFile true.
            NfnAudioClient.SetPageFile(file, count);
        }

        public bool Page(bool fromFile, int repeatCount)
        {
            // Errors from the previous page are dropped here.
            PagingErrors.Clear();

            if (fromFile)
            {
                NfnAudioClient.SetPageFile(TemporaryAudioFile, repeatCount);
            }

            var networks = AudioGroup.PageTargets.Networks;
            var networkZones = AudioGroup.PageTargets.NetworkZones;

            // With mass notification off, the input type is always HotMic; otherwise the group's
            // own type is used, falling back to HotMic when it is null.
            DbDvcInputInputTypeEnum inputType = MatrixDataCache.MassNotificationMode == MassNotificationMode.None ? DbDvcInputInputTypeEnum.HotMic : AudioGroup.InputType ?? DbDvcInputInputTypeEnum.HotMic;

            switch (AudioGroup.GroupType)
            {
                case DbAudioGroupTypeEnum.Direct:
                    {
                        // A missing InputNumber becomes 0. Direct pages target PAM points, while
                        // the selective pages below target nodes.
                        NfnAudioClient.StartDirectPage(AudioGroup.InputNumber.GetValueOrDefault(), AudioGroup.Priority, (int)inputType, networks, AudioGroup.PageTargets.PamPoints, networkZones);
                        break;
                    }
                case DbAudioGroupTypeEnum.Sequence:
                    {
                        // Sequence pages pass only the group's MaxPriority, with no input number
                        // or input type.
                        NfnAudioClient.StartSequencePage(AudioGroup.MaxPriority, networks, AudioGroup.PageTargets.PamPoints, networkZones);
                        break;
                    }
                case DbAudioGroupTypeEnum.AllCall:
                case DbAudioGroupTypeEnum.Evacuate:
                case DbAudioGroupTypeEnum.Inactive:
                case DbAudioGroupTypeEnum.Alert:
                // AllCall, Evacuate, Inactive, Alert and any unlisted type all start a selective
                // page.
                default:
                    {
                        NfnAudioClient.StartSelectivePage(AudioGroup.InputNumber.GetValueOrDefault(), AudioGroup.Priority, (int)inputType, networks, AudioGroup.PageTargets.Nodes, networkZones);
                        break;
                    }
            }

            // Returns true on every path; the outcome of the page is reported later through
            // PageStatusUpdate and PageEnded.
            return true;
        }

        public void Dispose()
        {
            NfnAudioClient.AudioPreemption -= OnAudioPreemption;
            NfnAudioClient.ConnectionStateChange -= OnConnectionStateChange;
            NfnAudioClient.DvcStateChange -= OnDvcStateChange;
        }

        /// <summary>
        /// Builds the error's Source label: the IP address when one is given, otherwise the network
        /// name followed by the node label. For example, network 2 and node 5, with no cached
        /// network name and a label format other than NodeNumber, give the translated word Network,
        /// then 2, then N005.
        /// </summary>
        private void AddPagingFailure(NfnAudioPagingErrorType errorType, string message, int network, int node, string ipAddress = null)
        {
            string value;
            if (ipAddress != null)
            {
                value = ipAddress;
            }
            else
            {
                // The "000" format pads to at least three digits: node 5 becomes N005, and node
                // 1234 stays N1234.
                string nodeName = string.Format("N{0}", node.ToString("000", CultureInfo.InvariantCulture));
                INode nodeData = MatrixDataCache.GetNode(Node.GetKey(network, nodeName));
                if (WorkstationData.DeviceLabelFormat.NodeLabel == NodeDisplay.NodeNumber)
                {
                    // The N-number is replaced only under the NodeNumber label format, and then
                    // only by a node description the cache holds.
                    nodeName = (nodeData?.Description).DefaultIfEmpty(nodeName);
                }

                // The fallback name uses the number formatted in the current UI culture.
                string networkName = (MatrixDataCache.GetNetwork(network)?.Name).DefaultIfEmpty(string.Format("{0} {1}", "Network".Translate(), network.ToString(CultureInfo.CurrentUICulture)));
                value = string.Format("{0} {1}", networkName, nodeName);
            }
            PagingErrors.Add(new NfnAudioPageError(value, errorType, message));
        }

        public void StopPaging()
        {
            NfnAudioClient.StopPaging();
        }

        public void PlayRecording()
        {
            // The lock is held until EndPreview calls UnlockPlayer, which also happens when Play
            // fails.
            AudioPlayer.LockPlayer();

            bool stoppedPlaying = false;
            // If something is already playing, the handler is attached before Stop is called, and
            // the preview then starts from OnAudioStopPlaying when DonePlaying fires rather than
            // here.
            lock (AudioPlayer.StopLock)
            {
                if (AudioPlayer.IsPlaying)
                {
                    stoppedPlaying = true;
                    AudioPlayer.DonePlaying += OnAudioStopPlaying;
                    AudioPlayer.Stop();
                }
            }

            if (!stoppedPlaying)
            {
                PlayPreview();
            }
        }

        public void StopPlayingRecording()
        {
            AudioPlayer.Stop();
        }

        private void PlayPreview()
        {
            // Monitoring is switched off for the preview and back on in EndPreview, in both places
            // only when it was on at construction.
            if (IsMicrophoneMonitored)
            {
                NfnAudioClient.SetMicrophoneMonitoring(false);
            }

            lock (AudioPlayer.StopLock)
            {
                // Attached before Play is called; a false return from Play ends the preview at
                // once, and EndPreview detaches the handler again.
                AudioPlayer.DonePlaying += OnPreviewStopPlaying;
                if (!AudioPlayer.Play(TemporaryAudioFile))
                {
                    EndPreview();
                }
            }
        }

        private void OnAudioStopPlaying(object sender, string filePath)
        {
            // Detaches itself first so that a later DonePlaying does not start another preview.
            AudioPlayer.DonePlaying -= OnAudioStopPlaying;
            PlayPreview();
        }

        private void OnPreviewStopPlaying(object sender, string filePath)
        {
            EndPreview();
        }

        private void EndPreview()
        {
            // Undoes the preview in order: it detaches the handler, restores monitoring, notifies
            // the UI, and releases the player lock taken in PlayRecording.
            AudioPlayer.DonePlaying -= OnPreviewStopPlaying;

            if (IsMicrophoneMonitored)
            {
                NfnAudioClient.SetMicrophoneMonitoring(true);
            }

            Application.Current.InvokeUiIdle(() =>
            {
                RecordingPlaybackEnded?.Invoke(this, EventArgs.Empty);
            });
            AudioPlayer.UnlockPlayer();
        }

        private void OnDvcStateChange(object sender, NfnAudioDvcStateEventArgs e)
        {
            // Only a definite trouble state records an error; clearing trouble adds or removes
            // nothing.
            if (e.IsTrouble == true)
            {
                // Queued at ApplicationIdle like the other client handlers, so these additions run
                // on the UI dispatcher thread.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    AddPagingFailure(NfnAudioPagingErrorType.DvcTrouble, "Trouble".Translate(), e.Network, e.Node);
                }));
            }
        }

        private void OnConnectionStateChange(object sender, Interop.LdcAoaKernel.ConnectionState e)
        {
            // Every state is handled later on the dispatcher at ApplicationIdle; callbacks queued
            // at one priority run in the order they were queued, so errors queued before
            // termination are in the list PageEnded receives.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                switch (e)
                {
                    case Interop.LdcAoaKernel.ConnectionState.CsConnecting:
                        PageStatusUpdate?.Invoke(this, "Connecting".Translate());
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsSessionOpening:
                        PageStatusUpdate?.Invoke(this, "Session opening".Translate());
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsSessionClosing:
                        PageStatusUpdate?.Invoke(this, "Stopping".Translate());
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsDisconnecting:
                        PageStatusUpdate?.Invoke(this, "Releasing".Translate());
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsTerminating:
                        PageStatusUpdate?.Invoke(this, "Disconnecting".Translate());
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsTerminate:
                        // Termination is the only state that clears IsAttemptingPage and hands the
                        // collected errors to PageEnded.
                        NfnAudioSystem.IsAttemptingPage = false;
                        PageEnded?.Invoke(this, new NfnAudioPageErrorsEventArgs(PagingErrors));
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsSessionError:
                        PageStatusUpdate?.Invoke(this, "Session error".Translate());
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsInsufficientPriority:
                        PageStatusUpdate?.Invoke(this, "Insufficient priority".Translate());
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsStatusVaries:
                        PageStatusUpdate?.Invoke(this, "Session status varies".Translate());
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsAudioNotActive:
                        PageStatusUpdate?.Invoke(this, "Audio inactive".Translate());
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsAllNetworksSessionsClosed:
                        PageStatusUpdate?.Invoke(this, "All networks disconnected. Paging terminated.".Translate());
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsAudioConnected:
                        PageStatusUpdate?.Invoke(this, "The Audio Channel is open".Translate());
                        // The open audio channel marks this group as the system's active one, and
                        // the disconnection below clears it; each raises ActiveAudioGroupChange
                        // only when the value changes.
                        NfnAudioSystem.ActiveAudioGroup = AudioGroup;
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsAudioDisconnected:
                        PageStatusUpdate?.Invoke(this, "Audio is disconnected".Translate());
                        NfnAudioSystem.ActiveAudioGroup = null;
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsSessionOpened:
                        PageStatusUpdate?.Invoke(this, "Message paging".Translate());
                        break;

                    case Interop.LdcAoaKernel.ConnectionState.CsIdle:
                    case Interop.LdcAoaKernel.ConnectionState.CsConnected:
                    case Interop.LdcAoaKernel.ConnectionState.CsDisconnected:
                    case Interop.LdcAoaKernel.ConnectionState.CsSessionOpen:
                    case Interop.LdcAoaKernel.ConnectionState.CsSessionClosed:
                    case Interop.LdcAoaKernel.ConnectionState.CsStatusChanged:
                    case Interop.LdcAoaKernel.ConnectionState.CsPreempted:
                    case Interop.LdcAoaKernel.ConnectionState.CsUnavailable:
                    case Interop.LdcAoaKernel.ConnectionState.CsSynchronizationFailure:
                    case Interop.LdcAoaKernel.ConnectionState.CsSynchronized:
                        // These states, and any not listed, change nothing.
                        break;
                }
            }));
        }

        private void OnAudioPreemption(object sender, NfnAudioPreemptionEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                switch (e.PreemptionType)
                {
                    case Interop.LdcAoaKernel.PreemptionType.Force:
                        AddPagingFailure(NfnAudioPagingErrorType.Preemption, "Audio channel unavailable".Translate(), e.Network, e.Node);
                        break;

                    case Interop.LdcAoaKernel.PreemptionType.Elapsed:
                        // An elapsed preemption from another host records an error labelled with
                        // its IP address; one from this machine instead removes every preemption
                        // error recorded so far.
                        if (!IPHelper.IsIPLocal(e.IPAddress.ToIPAddress()))
                        {
                            AddPagingFailure(NfnAudioPagingErrorType.Preemption, "Preempted by another workstation".Translate(), e.Network, 0, e.IPAddress);
                        }
                        else
                        {
                            PagingErrors.RemoveAll(f => f.ErrorType == NfnAudioPagingErrorType.Preemption);
                        }
                        break;

                    case Interop.LdcAoaKernel.PreemptionType.Speak:
                        AddPagingFailure(NfnAudioPagingErrorType.Preemption, "Preempted by DVC".Translate(), e.Network, e.Node);
                        break;

                    case Interop.LdcAoaKernel.PreemptionType.Announce:
                        // Announce preemptions record nothing.
                        break;
                }
            }));
        }
    }

    /// <summary>
    /// Immutable record of one paging failure; Source is either an IP address or the
    /// network-and-node label built by AddPagingFailure.
    /// </summary>
    internal sealed class NfnAudioPageError
    {
        public NfnAudioPageError(string source, NfnAudioPagingErrorType errorType, string message)
        {
            Source = source;
            ErrorType = errorType;
            Message = message;
        }

        public string Source { get; }

        public string Message { get; }

        public NfnAudioPagingErrorType ErrorType { get; }
    }

    /// <summary>
    /// Keeps the sequence it is given rather than a snapshot of it; PageEnded passes the live
    /// PagingErrors list.
    /// </summary>
    internal sealed class NfnAudioPageErrorsEventArgs : EventArgs
    {
        public NfnAudioPageErrorsEventArgs(IEnumerable<NfnAudioPageError> errors)
        {
            Errors = errors;
        }

        public IEnumerable<NfnAudioPageError> Errors { get; }
    }
}
