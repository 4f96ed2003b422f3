/*
 * Drives the walk-test panel for one tree node. The user picks a mode and a target in the
 * Configure step, and starting sends a request through the properties service. Replies are
 * observed on the dispatcher at application-idle priority. Command results and node-state replies
 * set IsRunning, which refreshes the status text and the CanExecute state of all five commands.
 * After the first state reply, a poll keeps re-querying the node, so a test started or stopped
 * elsewhere is reflected here. Dispose sets a flag and stops the poll.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Threading;
using Matrix.Common;
using Matrix.Workstation.AdviseEvents;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class NfnNodeWalkTestConfigViewModel : BindableBase, IDisposable
    {
        private bool _isEnabled;

        private bool _isRunning;

        private bool _isDisposed;

        private string _testStatus;

        /// <summary>
        /// Loop and detector numbers start at 1, not 0.
        /// </summary>
        private int _targetedLoop = 1;

        private int _targetedDetector = 1;

        private int _targetedZone;

        private NfnWalkTestStep _step;

        private NfnWalkTestMode _mode;

        private NfnWalkTestTarget _target;

        /// <summary>
        /// Ten loop entries with ids 1 to 10, none targeted at first; StartWalkTest reads their
        /// IsTargeted flags.
        /// </summary>
        public ObservableCollection<NfnWalkTestLoopViewModel> TargetedLoops { get; } = new ObservableCollection<NfnWalkTestLoopViewModel>(Enumerable.Range(1, 10).Select(i => new NfnWalkTestLoopViewModel(i)));

        public NfnNodeWalkTestConfigViewModel(
            NfnTreeItem nfnTreeItem, 
            NfnPropertiesService service,
            IMessageDialog messageDialog,
            IAdviseEventReporter adviseEventReporter)
        {
            NfnTreeItem = nfnTreeItem;
            Service = service;
            MessageDialog = messageDialog;
            AdviseEventReporter = adviseEventReporter;
            // Zone selection starts at the node's configured lower bound.
            TargetedZone = nfnTreeItem.WalkTestConfiguration.MinZone;

            // Next is only enabled while a test runs, and a successful result leaves IsRunning
            // true because the action is not Stop.
            NextTestCommand = new DelegateCommand(
                () => Service.StartNextTestWalkTest(NfnTreeItem.Id)
                             .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                             .Subscribe(result => ProcessWalkTestCommandUpdate(result, NfnWalkTestAction.Next)), 
            () => IsRunning);
            
            StartTestCommand = new DelegateCommand(
                StartWalkTest,
                () => !IsRunning);

            // A successful Stop sets IsRunning to false, and it returns to the Configure step only
            // if the user never configured a test.
            StopTestCommand = new DelegateCommand(
                () => Service.StopWalkTest(NfnTreeItem.Id)
                             .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                             .Subscribe(result => ProcessWalkTestCommandUpdate(result, NfnWalkTestAction.Stop)), 
                () => IsRunning);

            // Step navigation is only allowed while no test is running.
            NextStepCommand = new DelegateCommand(NextStep, () => !IsRunning);
            
            PreviousStepCommand = new DelegateCommand(PreviousStep, () => !IsRunning);

            // Retrieve walk test state and subscribe for continuous update.
            Service.GetWalkTestMode(NfnTreeItem.Id)
                   .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                   .Subscribe(walkTestState =>
                      {
                          ProcessWalkTestModeUpdate(walkTestState);
                          // Controls stay disabled until the node's state is first known.
                          IsEnabled = true;

                          // Start refresh timer.
                          if (_isDisposed)
                          {
                              return;
                          }

                          // Any earlier poll handle is disposed before being replaced, so two
                          // polls never run at once.
                          ModeRequestTimer?.Dispose();
                          // The returned handle is kept so that Dispose can stop the polling.
                          ModeRequestTimer = TaskHelpers.Poll(RequestWalkTestMode, 4000);
                      });

            // A second query whose reply only updates the running state, without enabling the view
            // or starting the poll.
            Service.GetWalkTestMode(NfnTreeItem.Id)
                   .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                   .Subscribe(ProcessWalkTestModeUpdate);
        }

        private NfnTreeItem NfnTreeItem { get; }

        private NfnPropertiesService Service { get; }

        private IMessageDialog MessageDialog { get; }

        private IDisposable ModeRequestTimer { get; set; }

        private IAdviseEventReporter AdviseEventReporter { get; }

        public NfnWalkTestMode Mode
        {
            get => _mode;
            set
            {
                // SetProperty returns true only on a real change, so reselecting the current mode
                // keeps the chosen target.
                if (SetProperty(ref _mode, value))
                {
                    // Target the panel by default when the
                    // user select a new test mode.
                    Target = NfnWalkTestTarget.Panel;
                    // HasZoneWalkTest is computed from Mode, so its change must be raised by hand.
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasZoneWalkTest)));
                    UpdateTestStatus();
                }
            }
        }

        public bool IsRunning
        {
            get => _isRunning;
            set
            {
                // The CanExecute predicates of all five commands read IsRunning, so each must be
                // re-queried when it changes.
                if (SetProperty(ref _isRunning, value))
                {
                    UpdateTestStatus();
                    NextTestCommand.RaiseCanExecuteChanged();
                    StartTestCommand.RaiseCanExecuteChanged();
                    StopTestCommand.RaiseCanExecuteChanged();
                    NextStepCommand.RaiseCanExecuteChanged();
                    PreviousStepCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public NfnWalkTestStep Step
        {
            get => _step;
            set => SetProperty(ref _step, value);
        }

        public string TestStatus
        {
            get => _testStatus;
            set => SetProperty(ref _testStatus, value);
        }

        public int TargetedZone
        {
            get => _targetedZone;
            set => SetProperty(ref _targetedZone, value);
        }

        public int TargetedLoop
        {
            get => _targetedLoop;
            set => SetProperty(ref _targetedLoop, value);
        }

        public int TargetedDetector
        {
            get => _targetedDetector;
            set => SetProperty(ref _targetedDetector, value);
        }

        /// <summary>
        /// A zone test is offered only in Basic mode, and only when the node's configuration
        /// supports it.
        /// </summary>
        public bool HasZoneWalkTest => NfnTreeItem.WalkTestConfiguration.HasZoneWalkTest && Mode == NfnWalkTestMode.Basic;

        public DelegateCommand NextTestCommand { get; }

        public DelegateCommand StartTestCommand { get; }

        public DelegateCommand StopTestCommand { get; }

        public DelegateCommand NextStepCommand { get; }

        public DelegateCommand PreviousStepCommand { get; }

        public NfnWalkTestTarget Target
        {
            get => _target;
            set => SetProperty(ref _target, value);
        }

        public bool HasLoopWalkTest => NfnTreeItem.WalkTestConfiguration.HasLoopWalkTest;

        public bool HasDetectorWalkTest => NfnTreeItem.WalkTestConfiguration.HasDetectorWalkTest;

        public int MinimumZone => NfnTreeItem.WalkTestConfiguration.MinZone;

        public int MaximumZone => NfnTreeItem.WalkTestConfiguration.MaxZone;

        // Required to be able to only display the 'Start' buttons
        // (and not the 'Previous Step', 'Next Step' and 'Stop' buttons)
        // ... until after the walk test is configured.

        private bool HasConfiguredWalkTest { get; set; }

        /// <summary>
        /// HasConfiguredWalkTest stays true after going back, so later stop results or poll replies
        /// do not move the step.
        /// </summary>
        private void PreviousStep() => Step = NfnWalkTestStep.Configure;

        private void NextStep()
        {
            // Only acts from Configure; in the Run step this does nothing.
            if (Step == NfnWalkTestStep.Configure)
            {
                // Set before starting, so that a later Stop result or an idle poll reply no longer
                // forces the view back to Configure.
                HasConfiguredWalkTest = true;
                Step = NfnWalkTestStep.Run;
                StartWalkTest();
            }
        }

        private void StartWalkTest()
        {
            // Panel, loop and detector tests pass whether the mode is Advanced; a zone test sends
            // only the zone number.
            switch (Target)
            {
                case NfnWalkTestTarget.Panel: 
                    Service.StartPanelWalkTest(NfnTreeItem.Id, Mode == NfnWalkTestMode.Advanced)
                           .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                           .Subscribe(result => ProcessWalkTestCommandUpdate(result, NfnWalkTestAction.Start));
                    break;
                case NfnWalkTestTarget.GeneralZone: 
                    Service.StartZoneWalkTest(NfnTreeItem.Id, TargetedZone)
                           .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                           .Subscribe(result => ProcessWalkTestCommandUpdate(result, NfnWalkTestAction.Start));
                    break;
                case NfnWalkTestTarget.Loops: 
                    // For example, if loops 2 and 5 are ticked, the request carries [2, 5].
                    var loops = TargetedLoops.Where(loop => loop.IsTargeted).Select(loop => loop.Id).ToList();

                    // With no loop ticked, no request is sent, and no status change or error is
                    // shown.
                    if (loops.Count > 0)
                    {
                        Service.StartLoopWalkTest(NfnTreeItem.Id, Mode == NfnWalkTestMode.Advanced, loops)
                               .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                               .Subscribe(result => ProcessWalkTestCommandUpdate(result, NfnWalkTestAction.Start));
                    }

                    break;
                case NfnWalkTestTarget.Detector: 
                    Service.StartDetectorWalkTest(NfnTreeItem.Id, Mode == NfnWalkTestMode.Advanced, 
                               TargetedLoop, TargetedDetector)
                           .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                           .Subscribe(result => ProcessWalkTestCommandUpdate(result, NfnWalkTestAction.Start));
                    break;
            }
        }

        private void RequestWalkTestMode()
        {
            // Queues the query on the application dispatcher rather than running it on the
            // caller's thread.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                Service.GetWalkTestMode(NfnTreeItem.Id)
                       .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                       .Subscribe(ProcessWalkTestModeUpdate)));
        }

        private void UpdateTestStatus()
        {
            // Running plus Mode picks the message. For example, idle in Advanced mode shows the
            // prompt to start an advanced test, and any idle mode other than Basic falls to that
            // last branch.
            if (IsRunning && Mode == NfnWalkTestMode.Basic)
            {
                TestStatus = "Basic walk test in progress ...".Translate(10599);
            }
            else if (IsRunning && Mode == NfnWalkTestMode.Advanced)
            {
                TestStatus = "Advanced walk test in progress ...".Translate(10598);
            }
            else if (Mode == NfnWalkTestMode.Basic)
            {
                TestStatus = "Press 'Start' to initiate a basic walk test".Translate(10600);
            }
            else
            {
                TestStatus = "Press 'Start' to initiate an advanced walk test".Translate(10601);
            }
        }

        public void Dispose()
        {
            // The constructor's first-reply handler reads this flag so that it does not restart
            // polling.
            _isDisposed = true;
            ModeRequestTimer?.Dispose();
        }

        private void ProcessWalkTestModeUpdate(NfnNodeWalkTestState mode)
        {
            Application.Current.InvokeUiIdle(() =>
            {
                // Any state other than None counts as a running test.
                IsRunning = mode != NfnNodeWalkTestState.None;

                if (IsRunning)
                {
                    // ShouldTestAdvanced maps to Advanced and any other running state to Basic; a
                    // changed Mode also resets Target to Panel through its setter.
                    Mode = mode == NfnNodeWalkTestState.ShouldTestAdvanced ? NfnWalkTestMode.Advanced : NfnWalkTestMode.Basic;
                    Step = NfnWalkTestStep.Run;
                }
                else if (!HasConfiguredWalkTest)
                {
                    // Once the user has configured a test, an idle reply leaves the step where the
                    // user put it.
                    Step = NfnWalkTestStep.Configure;
                }
            });
        }

        private void ProcessWalkTestCommandUpdate(NfnWalkTestCommandResult result, NfnWalkTestAction action)
        {
            if (result.ResultType == NfnWalkTestCommandResultType.Success)
            {
                // A successful Start or Next means a test is running; only Stop ends it.
                IsRunning = action != NfnWalkTestAction.Stop;

                if (action == NfnWalkTestAction.Stop && !HasConfiguredWalkTest)
                {
                    Step = NfnWalkTestStep.Configure;
                }
            }
            else
            {
                // Only failed starts are logged as an advise event, but every failed command shows
                // the message dialog.
                if (action == NfnWalkTestAction.Start)
                {
                    AdviseEventReporter.Add(new AdviseEvent(
                        $"Walk test initialization failed for {NfnTreeItem.Text}", "WALKTEST"));
                }

                MessageDialog.OpenMessage(
                    "The walk test command failed to be executed.".Translate(10602), 
                    string.Empty);
            }
        }
    }
}
