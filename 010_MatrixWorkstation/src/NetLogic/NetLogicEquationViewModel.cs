/*
 * Edit state for one net-logic equation: its name, enabled flag and comments, a tree whose first
 * item is the root operation group of conditions, and a list of outputs. Edits to tracked
 * properties of the equation, its outputs or its conditions set HasChanges, and LoadModel clears
 * it at the end. When the tree's root is added or replaced, its TreeChanged event is hooked, and
 * every tree change resyncs the Conditions set and its PropertyChanged subscriptions. Raising
 * ConditionSummary rebuilds a test equation from the root and re-evaluates IsActive. The
 * constructor either loads a model or seeds one empty condition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Infragistics.Collections;
using Prism.Mvvm;

using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicEquationViewModel : BindableBase
    {
        // Properties

        private NetLogicEditorOptionCache Cache { get; }

        /// <summary>
        /// Conditions currently under the root, each subscribed to OnConditionChange;
        /// UpdateConditions keeps membership and subscriptions in step with the tree.
        /// </summary>
        public HashSet<NetLogicConditionViewModel> Conditions { get; } = new HashSet<NetLogicConditionViewModel>();

        public NetLogicPaneViewModel MainViewModel { get; }

        /// <summary>
        /// Only the first item is treated as the root: summaries, test equations and condition
        /// lists are all read from it.
        /// </summary>
        public ObservableCollectionExtended<NetLogicOperationGroupViewModel> EquationTree { get; } = new ObservableCollectionExtended<NetLogicOperationGroupViewModel>();

        /// <summary>
        /// Rebuilt each time ConditionSummary is raised and read only by UpdateIsActive.
        /// </summary>
        private ILogicEquation LogicEquation { get; set; }

        public ObservableCollectionExtended<NetLogicOutputViewModel> Outputs { get; } = new ObservableCollectionExtended<NetLogicOutputViewModel>();

        public int Id { get; set; }

        private string _name;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private bool _isEnabled = true;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }

        private string _comments;

        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }

        private bool _hasChanges;

        public bool HasChanges
        {
            get { return _hasChanges; }
            set { SetProperty(ref _hasChanges, value); }
        }

        private bool _isActive;

        public bool IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value); }
        }

        /// <summary>
        /// The new-equation constructor path never sets Id, so such an equation stays new until a
        /// loaded model supplies a nonzero Id.
        /// </summary>
        public bool IsNew => Id == 0;

        private NetLogicOutputViewModel _currentOutput;

        public NetLogicOutputViewModel CurrentOutput
        {
            get { return _currentOutput; }
            set
            {
                // The previous output is deselected before the field changes and the new one
                // selected after, so IsSelected follows CurrentOutput.
                _currentOutput.Maybe(o => o.IsSelected = false);
                SetProperty(ref _currentOutput, value);
                _currentOutput.Maybe(o => o.IsSelected = true);
            }
        }

        private NetLogicEquationTreeItemViewModel _currentEquationItem;

        public NetLogicEquationTreeItemViewModel CurrentEquationItem
        {
            get { return _currentEquationItem; }
            set { SetProperty(ref _currentEquationItem, value); }
        }

        public string ConditionSummary
        {
            get
            {
                // The tree is briefly empty after LoadModel clears it and before the new root is
                // added.
                if (EquationTree.Count == 0)
                {
                    return string.Empty;
                }

                var converter = new NetLogicConditionViewModelToStringConverter();
                return converter.Convert(EquationTree.First());
            }
        }

        public bool IsSingleSided
        {
            // All is true on an empty set, so an equation with no conditions reports single-sided;
            // otherwise every condition needs a non-null, single-sided OffnormalStatus.
            get { return Conditions.All(c => c.OffnormalStatus != null && c.OffnormalStatus.IsSingleSided); }
        }

        public bool IsPartialSingleSided
        {
            // True when some condition is single-sided or "any" but not all are single-sided; e.g.
            // one single-sided condition plus one with a null status gives Any true and
            // IsSingleSided false. An empty set gives false.
            get { return Conditions.Any(c => c.OffnormalStatus != null && (c.OffnormalStatus.IsSingleSided || c.OffnormalStatus.IsAny)) && !IsSingleSided; }
        }

        // Commands

        public DelegateCommand AddOutputCommand { get; }

        public DelegateCommand RemoveOutputCommand { get; }

        // Constructors

        public NetLogicEquationViewModel(NetLogicEditorOptionCache cache, NetLogicEquation model, NetLogicPaneViewModel mainViewModel)
        {
            Cache = cache;
            MainViewModel = mainViewModel;
            EquationTree.CollectionChanged += OnEquationTreeChanged;

            AddOutputCommand = new DelegateCommand(AddOutput);
            // Enabled only while an output is current; OnPropertyChanged re-queries it whenever
            // CurrentOutput changes.
            RemoveOutputCommand = new DelegateCommand(RemoveOutput, () => CurrentOutput != null);

            Outputs.ItemPropertyChanged += OnOutputChange;
            Outputs.CollectionChanged += OnOutputCollectionChange;

            // The class listens to its own notifications, so the assignments in LoadModel set
            // HasChanges, which LoadModel then resets.
            PropertyChanged += OnPropertyChanged;

            if (model != null)
            {
                LoadModel(model);
            }

            // Add an empty condition
            else
            {
                var group = new NetLogicOperationGroupViewModel(this, cache);
                EquationTree.Add(group);
                group.Children.Add(new NetLogicConditionViewModel(null, cache, this));
                // A freshly created equation starts dirty so it is treated as unsaved.
                HasChanges = true;
            }
        }

        // Methods

        public void LoadModel(NetLogicEquation model)
        {
            CurrentEquationItem = null;
            Id = model.Id;
            Name = model.Name;
            Comments = model.Comments;
            IsEnabled = model.IsEnabled;

            // Clear raises a reset with no items, so OnEquationTreeChanged finds no root and drops
            // every condition from Conditions.
            EquationTree.Clear();
            var rootOperation = new LogicEquationToViewModelConverter(this, Cache).Convert(model.Logic);

            // A null conversion result falls back to one empty condition, the same shape the
            // constructor builds for a new equation.
            if (rootOperation == null)
            {
                rootOperation = new NetLogicOperationGroupViewModel(this, Cache);
                rootOperation.Children.Add(new NetLogicConditionViewModel(null, Cache, this));
            }

            EquationTree.Add(rootOperation);

            Outputs.Clear();
            foreach (NetLogicOutput m in model.Outputs)
            {
                Outputs.Add(new NetLogicOutputViewModel(m, Cache, MainViewModel, this));
            }

            // Reset last, because the property assignments and Outputs changes above have all set
            // it to true.
            HasChanges = false;
        }

        private void AddOutput()
        {
            Outputs.Add(new NetLogicOutputViewModel(null, Cache, MainViewModel, this));
        }

        private void RemoveOutput()
        {
            // Reachable only while CurrentOutput is non-null, by the command's can-execute check.
            Outputs.Remove(CurrentOutput);
        }

        private void UpdateIsActive()
        {
            // A missing equation or content yields null, which becomes false.
            var isActive = LogicEquation?.Content?.Evaluate();
            IsActive = isActive ?? false;
        }

        // Events

        private void OnOutputChange(object sender, PropertyChangedEventArgs e)
        {
            // Only these names mark the equation dirty; toggling IsSelected from CurrentOutput
            // never does.
            switch (e.PropertyName)
            {
                case nameof(NetLogicOutputViewModel.Network):
                case nameof(NetLogicOutputViewModel.Node):
                case nameof(NetLogicOutputViewModel.Device):
                case nameof(NetLogicOutputViewModel.DeviceType):
                case nameof(NetLogicOutputViewModel.IsTracking):
                case nameof(NetLogicOutputViewModel.Action):
                    HasChanges = true;
                    break;
            }
        }

        private void OnConditionChange(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(NetLogicConditionViewModel.Network):
                case nameof(NetLogicConditionViewModel.Node):
                case nameof(NetLogicConditionViewModel.DeviceType):
                    HasChanges = true;
                    break;

                case nameof(NetLogicConditionViewModel.Device):
                    // Outputs refresh their input equations before the change is recorded.
                    Outputs.ForEach(o => o.UpdateInputEquations());
                    HasChanges = true;
                    break;

                case nameof(NetLogicConditionViewModel.OffnormalStatus):
                    // A null status falls to true through the coalesce and is negated to false, so
                    // only a non-null status that is not NotApplicable marks the equation dirty;
                    // the single-sided flags are re-announced either way.
                    if (!(((NetLogicConditionViewModel)sender).OffnormalStatus?.IsNotApplicable ?? true))
                    {
                        HasChanges = true;
                    }
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSingleSided)));
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsPartialSingleSided)));
                    break;

                case nameof(NetLogicConditionViewModel.NormalStatus):
                    if (!(((NetLogicConditionViewModel)sender).NormalStatus?.IsNotApplicable ?? true))
                    {
                        HasChanges = true;
                    }
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSingleSided)));
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsPartialSingleSided)));
                    break;

                case nameof(NetLogicConditionViewModel.IsActive):
                    // Re-evaluates the cached test equation without rebuilding it.
                    UpdateIsActive();
                    break;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Name):
                case nameof(IsEnabled):
                case nameof(Comments):
                    HasChanges = true;
                    break;

                case nameof(CurrentOutput):
                    RemoveOutputCommand.RaiseCanExecuteChanged();
                    break;

                case nameof(ConditionSummary):
                    {
                        // UpdateConditions raises ConditionSummary, so every tree change rebuilds
                        // the test equation from the root, or from null when the tree is empty.
                        LogicEquation = new NetLogicConditionViewModelToTestLogicEquationConverter().Convert(EquationTree.FirstOrDefault());
                        UpdateIsActive();
                        break;
                    }
            }
        }

        private void OnOutputCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            HasChanges = true;
        }

        private void OnEquationTreeChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // Only the first old and new item is handled, matching the single-root tree.
                e.OldItems.Cast<NetLogicOperationGroupViewModel>().First().TreeChanged -= OnConditionTreeChange;
            }

            if (e.NewItems != null)
            {
                e.NewItems.Cast<NetLogicOperationGroupViewModel>().First().TreeChanged += OnConditionTreeChange;
            }

            // With no root, an empty array makes UpdateConditions unsubscribe and drop all
            // conditions.
            var conditions = EquationTree.FirstOrDefault()?.DescendentConditions ?? new NetLogicConditionViewModel[] { };
            UpdateConditions(conditions);
            // HasChanges is not set here, so loading a model is not itself recorded as an edit.
            Outputs.ForEach(o => o.UpdateInputEquations());
        }

        private void OnConditionTreeChange(object sender, EventArgs e)
        {
            // This handler is attached only to a root in the tree, so index 0 exists while it
            // runs.
            var conditions = EquationTree[0].DescendentConditions;
            UpdateConditions(conditions);
            HasChanges = true;
        }

        private void UpdateConditions(IEnumerable<NetLogicConditionViewModel> conditions)
        {
            // The summary is raised first, so the test equation and IsActive are refreshed before
            // Conditions is resynced.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(ConditionSummary)));

            // Keyed by the conditions now in the tree; a condition occurring twice in the sequence
            // makes ToDictionary throw.
            var removedMap = conditions.ToDictionary(c => c);

            // A snapshot copy lets conditions be removed from the set while iterating.
            foreach (var c in Conditions.ToList())
            {
                if (!removedMap.ContainsKey(c))
                {
                    c.PropertyChanged -= OnConditionChange;
                    Conditions.Remove(c);
                }
            }

            foreach (var c in removedMap.Values)
            {
                // The membership check keeps a condition that is already tracked from being
                // subscribed a second time.
                if (!Conditions.Contains(c))
                {
                    c.PropertyChanged += OnConditionChange;
                    Conditions.Add(c);
                }
            }

            // The single-sided flags are read from Conditions, so they are announced once it is updated.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSingleSided)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsPartialSingleSided)));
        }
    }
}
