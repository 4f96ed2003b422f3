/*
 * Drives the audio paging window for one group through a state machine of Idle, Paging,
 * StoppingPage, Recording and Playing. Commands change CurrentState and call the paging service.
 * Service events return the state to Idle, update Status or close the window. Changes to
 * CurrentState, IsRecordingMode or HasRecordedMessage reach the view model's own PropertyChanged
 * handler, which re-queries the affected commands and raises IsIdle and IsPaging. Exiting detaches
 * the handlers, disposes the service, raises Exit and clears the shared current audio group that
 * the launcher uses as its guard.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Matrix.Common;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class NfnAudioPagingWindowViewModel : Prism.Mvvm.BindableBase
    {
        private bool _isRecordingMode;
        private string _status;
        private bool _isAvailable;
        private bool _hasRecordedMessage;

        private State _currentState;

        public NfnAudioPagingWindowViewModel(NfnAudioClient client, NfnAudioPagingServiceFactory pagingServiceFactory, NfnAudioSystem audioSystem, NfnAudioGroup group)
        {
            AudioSystem = audioSystem;
            AudioSystem.Unloaded += OnAudioSystemUnloaded;

            PagingService = pagingServiceFactory.Create(group, client);
            PagingService.PageEnded += OnPageEnded;
            PagingService.PageStatusUpdate += OnStatusUpdate;
            PagingService.RecordingPlaybackEnded += OnRecordingPlaybackEnded;

            Group = group;
            group.IsAvailableChange += (sender, e) => IsAvailable = group.IsAvailable;

            StartPagingCommand = new DelegateCommand(StartPaging, CanStartPaging);
            StopPagingCommand = new DelegateCommand(StopPaging, CanStopPaging);
            RecordMessageCommand = new DelegateCommand(RecordMessage, CanRecordMessage);
            PlayMessageCommand = new DelegateCommand(PlayMessage, CanPlayMessage);
            StopMessageCommand = new DelegateCommand(StopMessage, CanStopMessage);
            ExitCommand = new DelegateCommand(ExitPaging);
            // ExitingCommand only clears the shared current group. It does not stop paging or
            // dispose the service.
            ExitingCommand = new DelegateCommand(() => AudioSystem.CurrentAudioGroup = null);

            // Event-triggered depends on the telephone input type alone. IsMassNotificationPage
            // also needs the audio system to be in ActiveEventTriggered mode.
            IsMassNotificationEventTriggered = Group.InputType == DbDvcInputInputTypeEnum.Telephone;
            IsMassNotificationPage = AudioSystem.MassNotificationState == MassNotificationMode.ActiveEventTriggered &&
                                     Group.InputType == DbDvcInputInputTypeEnum.Telephone;

            IsAvailable = Group.IsAvailable;
            Name = Group.Name;
            Priority = Group.Priority;
            IsSequenceAudioGroup = Group.GroupType == DbAudioGroupTypeEnum.Sequence;

            SetInitialStatus();
            // Subscribed after the initial values are set, so the assignments above do not trigger
            // command refreshes.
            PropertyChanged += OnPropertyChanged;
        }

        public event EventHandler Exit;

        public int RecordingRepeatCount { get; set; } = 1;

        private NfnAudioSystem AudioSystem { get; }

        private NfnAudioPagingService PagingService { get; }

        private NfnAudioGroup Group { get; }

        /// <summary>
        /// Set by ExitPaging so that a page end arriving later also closes the window.
        /// </summary>
        private bool IsCancelled { get; set; }

        private State CurrentState
        {
            get => _currentState;
            set => SetProperty(ref _currentState, value);
        }

        public string Name { get; }

        public int Priority { get; }

        public bool IsSequenceAudioGroup { get; }

        public bool IsMassNotificationEventTriggered { get; }

        public bool IsMassNotificationPage { get; }

        public string Status
        {
            get => _status;
            private set => SetProperty(ref _status, value);
        }

        public bool IsRecordingMode
        {
            get => _isRecordingMode;
            set => SetProperty(ref _isRecordingMode, value);
        }

        public bool IsAvailable
        {
            get => _isAvailable;
            set => SetProperty(ref _isAvailable, value);
        }

        public bool HasRecordedMessage
        {
            get => _hasRecordedMessage;
            set => SetProperty(ref _hasRecordedMessage, value);
        }

        public bool IsIdle => CurrentState == State.Idle;

        public bool IsPaging => CurrentState == State.Paging;

        public DelegateCommand StartPagingCommand { get; }

        public DelegateCommand StopPagingCommand { get; }

        public DelegateCommand RecordMessageCommand { get; }

        public DelegateCommand PlayMessageCommand { get; }

        public DelegateCommand StopMessageCommand { get; }

        public DelegateCommand ExitCommand { get; }

        public System.Windows.Input.ICommand ExitingCommand { get; }

        private void StartPaging()
        {
            AudioSystem.IsAttemptingPage = true;
            // The state moves to Paging only when Page reports success. Otherwise it stays Idle
            // and the start command stays available.
            if (PagingService.Page(IsRecordingMode, RecordingRepeatCount))
            {
                CurrentState = State.Paging;
            }
        }

        /// <summary>
        /// Idle is required, and in recording mode a recorded message must also exist. For example,
        /// recording mode with no message gives false, while live mode gives true whenever the
        /// state is idle.
        /// </summary>
        private bool CanStartPaging() => IsIdle && (IsRecordingMode && HasRecordedMessage || !IsRecordingMode);

        private void StopPaging()
        {
            // StoppingPage makes IsIdle and IsPaging both false, which disables all five
            // state-dependent commands until OnPageEnded sets Idle.
            CurrentState = State.StoppingPage;
            PagingService.StopPaging();
        }

        /// <summary>
        /// The stop command is never enabled for sequence groups.
        /// </summary>
        private bool CanStopPaging() => IsPaging && !IsSequenceAudioGroup;

        private void StopMessage()
        {
            // Stopping a recording makes a message available for playback and paging. In any other
            // state only the state is reset to Idle.
            switch (CurrentState)
            {
                case State.Recording:
                    PagingService.StopRecording();
                    HasRecordedMessage = true;
                    break;

                case State.Playing:
                    PagingService.StopPlayingRecording();
                    break;
            }

            CurrentState = State.Idle;
        }

        private bool CanStopMessage() => CurrentState == State.Playing || CurrentState == State.Recording;

        private void RecordMessage()
        {
            CurrentState = State.Recording;
            PagingService.Record();
        }

        private bool CanRecordMessage() => IsRecordingMode && IsIdle;

        private void PlayMessage()
        {
            PagingService.PlayRecording();
            CurrentState = State.Playing;
        }

        private bool CanPlayMessage() => IsRecordingMode && IsIdle && HasRecordedMessage;

        private void ExitPaging()
        {
            // Set first so that, when a non-sequence page is stopped below, OnPageEnded completes
            // the exit once the service reports the page end.
            IsCancelled = true;

            switch (CurrentState)
            {
                case State.Paging:
                    // A sequence page falls through to PerformExit immediately, without calling
                    // StopPaging.
                    if (!IsSequenceAudioGroup)
                    {
                        StopPaging();
                        return;
                    }
                    break;

                case State.Recording:
                case State.Playing:
                    StopMessage();
                    break;
            }

            PerformExit();
        }

        /// <summary>
        /// Detaches the service and audio-system handlers before disposing the service, then raises
        /// Exit. Clearing CurrentAudioGroup lets the launcher open another paging window.
        /// </summary>
        private void PerformExit()
        {
            AudioSystem.Unloaded -= OnAudioSystemUnloaded;
            PagingService.PageEnded -= OnPageEnded;
            PagingService.PageStatusUpdate -= OnStatusUpdate;
            PagingService.RecordingPlaybackEnded -= OnRecordingPlaybackEnded;

            PagingService.Dispose();
            Exit?.Invoke(this, EventArgs.Empty);

            AudioSystem.CurrentAudioGroup = null;
        }

        private void OnAudioSystemUnloaded(object sender, EventArgs e)
        {
            ExitPaging();
        }

        private void OnRecordingPlaybackEnded(object sender, EventArgs e)
        {
            // A playback end only resets the state while it is Playing, so it cannot overwrite a
            // later state.
            if (CurrentState == State.Playing)
            {
                CurrentState = State.Idle;
            }
        }

        private void OnStatusUpdate(object sender, string e)
        {
            Status = e;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // All five commands read the state in CanExecute, and IsIdle and IsPaging are
                // computed from it, so their notifications are raised here by hand.
                case nameof(CurrentState):
                    StartPagingCommand.RaiseCanExecuteChanged();
                    StopPagingCommand.RaiseCanExecuteChanged();
                    RecordMessageCommand.RaiseCanExecuteChanged();
                    PlayMessageCommand.RaiseCanExecuteChanged();
                    StopMessageCommand.RaiseCanExecuteChanged();

                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsIdle)));
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsPaging)));

                    break;

                case nameof(IsRecordingMode):
                    // The status text depends on recording mode, so it is reset along with the
                    // commands that read IsRecordingMode.
                    SetInitialStatus();
                    StartPagingCommand.RaiseCanExecuteChanged();
                    RecordMessageCommand.RaiseCanExecuteChanged();
                    PlayMessageCommand.RaiseCanExecuteChanged();
                    break;

                case nameof(HasRecordedMessage):
                    StartPagingCommand.RaiseCanExecuteChanged();
                    PlayMessageCommand.RaiseCanExecuteChanged();
                    break;
            }
        }

        private void OnPageEnded(object sender, NfnAudioPageErrorsEventArgs e)
        {
            // Idle is set before any exit, so a page stopped by ExitPaging or a finished sequence
            // still ends in Idle.
            CurrentState = State.Idle;

            // A sequence group's window closes when its page ends, and any errors are still shown
            // in a separate window afterwards.
            if (IsCancelled || IsSequenceAudioGroup)
            {
                PerformExit();
            }

            if (e.Errors.Any())
            {
                new NfnAudioPageErrorWindow(new NfnAudioPagingErrorWindowViewModel(e.Errors)).ShowOnCurrentScreen();
            }
        }

        private void SetInitialStatus()
        {
            // Recording mode takes precedence, so a sequence group in recording mode shows the
            // preview prompt.
            if (IsRecordingMode)
            {
                Status = "Preview Message before paging.".Translate(9656);
                return;
            }

            if (Group.GroupType == DbAudioGroupTypeEnum.Sequence)
            {
                Status = "Press [Start Paging] to play sequence.".Translate(9655);
                return;
            }

            Status = "Press [Start Paging] for Live Page.".Translate(9654);
        }

        private enum State
        {
            Idle,
            Paging,
            /// <summary>
            /// StoppingPage lies between Paging and Idle while the service finishes a stop.
            /// </summary>
            StoppingPage,
            Recording,
            Playing
        }
    }
}
