using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.Workstation.NetLogic
{
    /// <summary>View model for <see cref="NetLogicPane"/>.</summary>
    internal sealed class NetLogicPaneViewModel : BindableBase
    {
        private NetLogicEquationViewModel _currentEquation;

        /// <summary>The value presented when Any is selected.</summary>
        internal const int AnyId = -1;

        /// <summary>The value presented when Not Applicable is selected.</summary>
        internal const int NotApplicableId = -2;

        /// <summary>Initializes a new instance of the <see cref="NetLogicPaneViewModel"/> class.</summary>
        /// <param name="dialogService">Dialog Service used to close the current pane.</param>
        /// <param name="equationCache">The equation cache.</param>
        /// <param name="dataStore">Editor Option Cache.</param>
        /// <param name="workstationData">The workstation data.</param>
        /// <param name="viewPermission">The allowed action permissions.</param>
        public NetLogicPaneViewModel(IDialogService dialogService, NetLogicEquationCache equationCache, NetLogicEditorOptionCache dataStore, WorkstationData workstationData, ViewPermission viewPermission)
        {
            Cache = dataStore;
            WorkstationData = workstationData;
            ViewPermission = viewPermission;
            DialogService = dialogService;

            EquationCache = equationCache;

            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
            ClosingCommand = new DelegateCancelCommand(Closing);
            AddEquationCommand = new DelegateCommand(AddEquation);
            // Save stays disabled until the selected equation reports unsaved changes; it is
            // re-queried from OnEquationPropertyChanged.
            SaveCommand = new DelegateCommand(() => Save(), () => CurrentEquation != null && CurrentEquation.HasChanges);
            RemoveEquationCommand = new DelegateCommand(RemoveEquation, () => CurrentEquation != null);
            PrintCommand = new DelegateCommand(Print, () => CurrentEquation != null && Printer.HasPrinter);
            SyntaxCheckCommand = new DelegateCommand(SyntaxCheck, () => CurrentEquation != null);
        }

        private IDialogService DialogService { get; }
        private NetLogicEquationCache EquationCache { get; }
        private NetLogicEditorOptionCache Cache { get; }
        private WorkstationData WorkstationData { get; }
        private NetLogicEquationPrinter Printer { get; } = new NetLogicEquationPrinter();

        /// <summary>Gets the equation models.</summary>
        public ObservableCollection<NetLogicEquationViewModel> Equations { get; } = new ObservableCollection<NetLogicEquationViewModel>();

        /// <summary>Gets or sets the currently selected equation.</summary>
        public NetLogicEquationViewModel CurrentEquation
        {
            get { return _currentEquation; }

            set
            {
                if (CurrentEquation == value)
                {
                    return;
                }

                // Prompt for save if the current equation has uncommitted changes
                if (CurrentEquation?.HasChanges == true && Equations.Contains(CurrentEquation))
                {
                    if (PromptSaveChanges())
                    {
                        // Call the event to set the new selected item back to the original selected item
                        if (!Save())
                        {
                            // A failed save keeps the old selection. The index notification is
                            // deferred to ContextIdle so the grid resets its selection after the
                            // current change has finished, not during it.
                            Application.Current.Dispatcher.BeginInvoke(
                                new Action(
                                    () =>
                                    {
                                        OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentEquationIndex)));
                                    }),
                                DispatcherPriority.ContextIdle);

                            return;
                        }
                    }
                    else
                    {
                        // Delete uncommited new equations when swapping
                        if (CurrentEquation.IsNew)
                        {
                            // The requested selection then takes effect below.
                            CurrentEquation.PropertyChanged -= OnEquationPropertyChanged;
                            Equations.Remove(CurrentEquation);
                        }
                        else
                        {
                            RevertChanges();
                        }
                    }
                }

                if (CurrentEquation != null)
                {
                    // Unhooks the old equation so a deselected item cannot refresh the Save
                    // command.
                    CurrentEquation.PropertyChanged -= OnEquationPropertyChanged;
                }

                if (SetProperty(ref _currentEquation, value))
                {
                    if (value != null)
                    {
                        value.PropertyChanged += OnEquationPropertyChanged;
                    }

                    // Every command's availability depends on CurrentEquation, so all are
                    // re-queried after it changes.
                    PrintCommand.RaiseCanExecuteChanged();
                    SyntaxCheckCommand.RaiseCanExecuteChanged();
                    SaveCommand.RaiseCanExecuteChanged();
                    RemoveEquationCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>Gets the command for Loading the view.</summary>
        public ICommand LoadCommand { get; }

        /// <summary>Gets the command for Closing the view.</summary>
        public ICommand CloseCommand { get; }

        /// <summary>Gets the command for Closing the view.</summary>
        public ICancelCommand ClosingCommand { get; }

        /// <summary>Gets the command for adding an equation.</summary>
        public DelegateCommand AddEquationCommand { get; }

        /// <summary>Gets the command for removing an equation.</summary>
        public DelegateCommand RemoveEquationCommand { get; }

        /// <summary>Gets the command for saving equations.</summary>
        public DelegateCommand SaveCommand { get; }

        /// <summary>Gets the command for printing an equation.</summary>
        public DelegateCommand PrintCommand { get; }

        /// <summary>Gets the command for checking the correctness of a syntax.</summary>
        public DelegateCommand SyntaxCheckCommand { get; }

        /// <summary>Gets the index of the current equation.</summary>
        public int CurrentEquationIndex => Equations.IndexOf(CurrentEquation);

        /// <summary>Gets the allowed action permissions.</summary>
        public ViewPermission ViewPermission { get; }

        /// <summary>Loads the cache values.</summary>
        private void Load()
        {
            Cache.Load();
            WorkstationData.IsNetLogicEnabledChanged += OnIsNetLogicEnabledChanged;

            // Snapshot out of equation cache.
            List<NetLogicEquation> netLogicEquations;
            // The equation cache is locked while it is copied, since other code may change it at
            // the same time; the view models are then built from the copy outside the lock.
            lock (EquationCache)
            {
                netLogicEquations = EquationCache.ToList();
            }

            // Convert out of snapshot and load.
            foreach (var equation in netLogicEquations.OrderBy(e => e.Name))
            {
                Equations.Add(new NetLogicEquationViewModel(Cache, equation, this));
            }

            CurrentEquation = Equations.FirstOrDefault();
        }

        /// <summary>Closes the pane and reverts any uncommitted changes.</summary>
        private void Close()
        {
            // Clears the field directly so the setter's save prompt and revert are skipped;
            // closing throws away uncommitted edits.
            _currentEquation = null;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentEquation)));

            Cache.Clear();
            Equations.Clear();

            WorkstationData.IsNetLogicEnabledChanged -= OnIsNetLogicEnabledChanged;
        }

        /// <summary>Called when closing.</summary>
        /// <param name="canCancel">Whether the pane's contents are valid.</param>
        /// <returns>True to close, False to prevent close.</returns>
        private bool Closing(bool canCancel)
        {
            // Closing goes ahead only when allowed and when the current equation was saved,
            // reverted or had no changes.
            return canCancel && TrySaveCurrent();
        }

        private bool TrySaveCurrent()
        {
            if (CurrentEquation?.HasChanges == true)
            {
                if (PromptSaveChanges())
                {
                    return Save();
                }

                // Declining the save reverts the equation, and a new unsaved equation is removed
                // from the list.
                RevertChanges();
            }

            return true;
        }

        /// <summary>Adds a new equation and prompts for its name.</summary>
        private void AddEquation()
        {
            // Save before adding new if necessary
            if (!TrySaveCurrent())
            {
                return;
            }

            // Retrieve a name
            var name = DialogService.OpenTextInputPrompt(
                "Equation Name".Translate(4951),
                "Please enter an equation name.".Translate(10632),
                string.Empty,
                string.Empty,
                50,
                false);

            // An empty or whitespace-only name cancels the add with no message.
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            // Check name against existing
            if (Equations.Any(e => e.Name == name))
            {
                DialogService.OpenMessage("The name %1 already exists in the database.".Translate(4897, name));
                return;
            }

            // Create the new equation
            var netLogicEquationViewModel  = new NetLogicEquationViewModel(Cache, null, this) { Name = name };
            Equations.Add(netLogicEquationViewModel);
            // The new equation becomes current at once, so it follows the save and discard rules
            // of the setter.
            CurrentEquation = netLogicEquationViewModel;
        }

        /// <summary>Removes an equation after prompting for confirmation.</summary>
        private void RemoveEquation()
        {
            if (DialogService.OpenPrompt("Do you wish to delete the equation named %1?".Translate(4932, CurrentEquation.Name), "Confirm Delete".Translate(4931)))
            {
                // A new equation has never reached the cache, so it only has to leave the list.
                if (!CurrentEquation.IsNew)
                {
                    EquationCache.Remove(CurrentEquation.Id);
                }

                Equations.Remove(CurrentEquation);

                CurrentEquation = Equations.FirstOrDefault();
            }
        }

        /// <summary>Calls the equation printing service.</summary>
        private void Print()
        {
            Printer.Print(CurrentEquation);
        }

        /// <summary>Calls the syntax checking service.</summary>
        private void SyntaxCheck()
        {
            if (VerifyEquation())
            {
                DialogService.OpenMessage("Condition is OK.".Translate(4923));
            }
        }

        /// <summary>Asks the user whether the changes should be saved.</summary>
        /// <returns>True to save the changes, false to discard them.</returns>
        private bool PromptSaveChanges()
        {
            return DialogService.OpenPrompt("Would you like to save your changes?".Translate(6350));
        }

        /// <summary>Verifies the equation is valid.</summary>
        /// <returns>True if the equation view model's state is valid, otherwise false.</returns>
        private bool VerifyEquation()
        {
            // Walk each condition
            foreach (var condition in CurrentEquation.Conditions)
            {
                if (condition.OffnormalStatus == null && condition.NormalStatus == null)
                {
                    DialogService.OpenMessage("Condition requires either a Normal or OffNormal state defined at item %1.".Translate(6641, condition.Index.ToString(CultureInfo.CurrentCulture)));
                    return false;
                }

                if (condition.Network == null || condition.Node == null || condition.Device == null)
                {
                    DialogService.OpenMessage("Invalid Condition".Translate(4900));
                    return false;
                }
            }

            // The output item numbers in messages start at 0.
            var count = 0;

            // This should not be the case as all equations should contain at least one output.
            if (CurrentEquation.Outputs.Count == 0)
            {
                DialogService.OpenMessage("At least one Action or Queued Action is required.".Translate(4889));
                return false;
            }

            // Walk each output
            var isSingle = CurrentEquation.IsSingleSided;

            foreach (var output in CurrentEquation.Outputs)
            {
                if (output.Network == null)
                {
                    DialogService.OpenMessage("Network required for Action item %1.".Translate(5811, count.ToString(CultureInfo.CurrentCulture)));
                    return false;
                }
                
                if (output.Node == null)
                {
                    DialogService.OpenMessage("Node required for Action item %1.".Translate(5812, count.ToString(CultureInfo.CurrentCulture)));
                    return false;
                }

                if (output.Device == null)
                {
                    DialogService.OpenMessage("Point Address required for Action item %1.".Translate(5814, count.ToString(CultureInfo.CurrentCulture)));
                    return false;
                }

                if (output.Action == null)
                {
                    DialogService.OpenMessage("Action required for Action item %1.".Translate(5815, count.ToString(CultureInfo.CurrentCulture)));
                    return false;
                }

                // Tracking needs both sides of an event, so it is refused when the equation is
                // single-sided.
                if (output.IsTracking & isSingle)
                {
                    DialogService.OpenMessage("Tracking/Reverse is not available when only single-sided events are selected.".Translate(4901));
                    return false;
                }

                count++;
            }

            return true;
        }

        /// <summary>Saves the current equation to the equation cache.</summary>
        /// <returns>True on successful save, otherwise false.</returns>
        private bool Save()
        {
            // Nothing to save
            if (CurrentEquation == null)
            {
                return true;
            }

            if (VerifyEquation())
            {
                // If it isn't new remove the original as the add operation will take care of renaming
                if (!CurrentEquation.IsNew)
                {
                    // The cache stores equations by id, so the old entry is removed and the
                    // equation is added again as a new one. This also carries a rename.
                    EquationCache.Remove(CurrentEquation.Id);
                }

                // Add the new equation to the equation cache.
                var addedEquation = EquationCache.Add(CreateEquationModel());
                // The cache gives the added equation a new id, and the view model has to follow it
                // or later removes and reverts will miss it.
                CurrentEquation.Id = addedEquation.Id;
                CurrentEquation.HasChanges = false;

                return true;
            }

            return false;
        }

        /// <summary>Creates an equation model from the current equation's view model.</summary>
        /// <returns>An equation model.</returns>
        private NetLogicEquation CreateEquationModel()
        {
            var outputs = new List<Common.Db.NetLogicOutput>();

            foreach (var output in CurrentEquation.Outputs)
            {
                // Each output keeps its list position as its order, so printing and saving keep
                // the same order.
                outputs.Add(new Common.Db.NetLogicOutput(
                                CurrentEquation.Name,
                                output.Network?.Id ?? default,
                                output.Node?.Address,
                                output.Device?.Address,
                                output.IsTracking,
                                output.Action?.Id ?? default,
                                CurrentEquation.Outputs.IndexOf(output)));
            }

            // The first node of the equation tree is taken as the root of the whole condition
            // expression.
            var expressionEvaluator = new NetLogicConditionViewModelToLogicEquationConverter().Convert(CurrentEquation.EquationTree.First());

            return new NetLogicEquation(
                CurrentEquation.Name,
                CurrentEquation.Comments,
                CurrentEquation.IsEnabled,
                expressionEvaluator,
                null,
                outputs);
        }

        /// <summary>Restores the current equation view model to the last saved equation's state.</summary>
        private void RevertChanges()
        {
            if (CurrentEquation.IsNew)
            {
                Equations.Remove(CurrentEquation);
                return;
            }

            // Take a snapshot from the equation cache.
            lock (EquationCache)
            {
                // FirstOrDefault can give null if the equation is no longer in the cache.
                CurrentEquation.LoadModel(EquationCache.FirstOrDefault(e => e.Id == CurrentEquation.Id));
            }
        }

        private void OnIsNetLogicEnabledChanged(object sender, EventArgs e)
        {
            if (!WorkstationData.IsNetLogicEnabled)
            {
                // When NetLogic is disabled for this workstation, the pane drops its state at
                // once, with no save prompt.
                Close();
            }
        }

        /// <summary>Called when a property of an equation view model changes.</summary>
        /// <param name="sender">The equation view model that raised the event.</param>
        /// <param name="e">Arguments for the property change.</param>
        private void OnEquationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NetLogicEquationViewModel.HasChanges))
            {
                SaveCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
