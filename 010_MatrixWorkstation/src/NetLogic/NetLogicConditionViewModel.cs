/*
 * Backs one condition row of the NetLogic equation editor. It holds the pick lists taken from the
 * option cache, the chosen network, node, device, device type and statuses, and commands that add,
 * insert, remove, invert, indent and unindent the row within its operation group. The constructor
 * builds the lists and commands, hooks the root group's TreeChanged (or waits for a root to
 * appear), attaches its own PropertyChanged handler and only then calls Load, so status pairing
 * triggered while loading already runs. Setting OperationGroup moves the parent subscriptions, and
 * those events plus TreeChanged keep Index, Name and the commands' enabled state current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Infragistics.Collections;
using Matrix.Common;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;

namespace Matrix.Workstation.NetLogic
{
    /// <summary>
    /// A view model for any NetLogic condition
    /// </summary>
    internal sealed class NetLogicConditionViewModel : NetLogicEquationTreeItemViewModel
    {
        private bool _isActive;
        private bool _isInverted;
        /// <summary>
        /// Load writes these backing fields directly, so the initial values raise no
        /// PropertyChanged and the Device-to-DeviceType sync in OnPropertyChanged does not run for
        /// them.
        /// </summary>
        private NetLogicNetworkViewModel  _network;
        private NetLogicNodeViewModel     _node;
        private NetLogicDeviceViewModel   _device;
        private NetLogicDeviceTypeViewModel   _deviceType;
        private NetLogicStatusViewModel       _normalStatus;
        private NetLogicStatusViewModel       _offnormalStatus;
        private NetLogicOperationGroupViewModel _operationGroup;

        public NetLogicConditionViewModel(NetLogicCondition model, NetLogicEditorOptionCache cache, NetLogicEquationViewModel equation)
        {
            Equation     = equation;
            Cache        = cache;
            // Networks are sorted by Name and normal statuses by SortName, while device types keep
            // the order the cache returns.
            Networks     = new ObservableCollection<NetLogicNetworkViewModel>(cache.GetNetworks().OrderBy(n => n.Name));
            DeviceTypes  = new List<NetLogicDeviceTypeViewModel>(cache.GetDeviceTypes());
            NormalStatuses    = new ObservableCollection<NetLogicStatusViewModel>(cache.GetNormalStatuses().OrderBy(s => s.SortName));
            // Since false sorts before true, ordering by !IsAny puts the IsAny entries first, and
            // the rest follow by SortName.
            OffnormalStatuses = new ObservableCollection<NetLogicStatusViewModel>(
                cache.GetOffnormalStatuses()
                     .OrderBy(s => !s.IsAny)
                     .ThenBy(s => s.SortName));

            ToggleIsActiveCommand = new DelegateCommand(() => { IsActive = !IsActive; });
            AddCommand            = new DelegateCommand(Add);
            InvertCommand         = new DelegateCommand(Invert);
            InsertCommand         = new DelegateCommand(Insert);
            RemoveCommand         = new DelegateCommand(Remove, CanRemove);
            IndentCommand         = new DelegateCommand(Indent, CanIndent);
            UnindentCommand       = new DelegateCommand(Unindent, CanUnindent);

            // And and Or have a no-op body and a CanExecute that returns false, so both stay
            // disabled.
            AndCommand            = new DelegateCommand(() => {}, () => false);
            OrCommand             = new DelegateCommand(() => {}, () => false);

            // Index and Name depend on the root group's descendants, so this row follows the
            // root's TreeChanged; with no root yet, the subscription is made once a root is added
            // to EquationTree.
            if (Equation.EquationTree.Count > 0)
            {
                Equation.EquationTree[0].TreeChanged += OnTreeChange;
            }
            else
            {
                Equation.EquationTree.CollectionChanged += OnEquationTreeRootChanged;
            }

            // Attached before Load so that status properties set during loading already run the
            // pairing logic in OnPropertyChanged.
            PropertyChanged += OnPropertyChanged;
            Load(model);
        }

        private NetLogicEquationViewModel Equation { get; set; }

        private NetLogicEditorOptionCache Cache { get; }

        public DelegateCommand ToggleIsActiveCommand { get; }

        public ObservableCollection<NetLogicNetworkViewModel> Networks { get; }

        public ICollection<NetLogicDeviceTypeViewModel> DeviceTypes { get; }

        public ObservableCollection<NetLogicStatusViewModel> NormalStatuses { get; }

        public ObservableCollection<NetLogicStatusViewModel> OffnormalStatuses { get; }

        public string Name
        {
            get
            {
                // Formatted with the current culture; for example Index 3 gives "3", or the
                // translated "NOT", a space and "3" when inverted.
                var name = Index.ToString(CultureInfo.CurrentCulture);
                return IsInverted ? "NOT".Translate(5852) + " " + name : name;
            }
        }

        public int Index
        {
            get
            {
                var tree = Equation.EquationTree;
                // Position among the root group's DescendentConditions, rebuilt as a list on each
                // read; -1 when the tree is null or this condition is not among them.
                return tree == null ? -1 : tree.First().DescendentConditions.ToList().IndexOf(this);
            }
        }

        /// <summary>
        /// Is the condition inverted? 
        /// </summary>
        public bool IsInverted
        {
            get { return _isInverted; }
            set { SetProperty(ref _isInverted, value); }
        }

        /// <summary>
        /// The currently selected operation group
        /// </summary>
        public NetLogicOperationGroupViewModel OperationGroup
        {
            get { return _operationGroup; }
            set
            {
                var oldOperationGroup = _operationGroup;
                // SetProperty returns false for an equal value, so subscriptions move only on a
                // real change; the old group's handlers are detached so only the current parent
                // triggers this row's refreshes.
                if (SetProperty(ref _operationGroup, value))
                {
                    if (oldOperationGroup != null)
                    {
                        oldOperationGroup.PropertyChanged -= OnParentPropertyChanged;
                        oldOperationGroup.Children.CollectionChanged -= OnParentChildrenCollectionChanged;
                    }

                    if (_operationGroup != null)
                    {
                        _operationGroup.Children.CollectionChanged += OnParentChildrenCollectionChanged;
                        _operationGroup.PropertyChanged += OnParentPropertyChanged;
                    }

                    // All three CanExecute predicates read OperationGroup, so bound controls are
                    // told to query them again.
                    RemoveCommand.RaiseCanExecuteChanged();
                    UnindentCommand.RaiseCanExecuteChanged();
                    IndentCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The current indentation depth of the condition
        /// </summary>
        internal int Depth
        {
            get
            {
                // Counts groups from OperationGroup up the Parent chain: 0 with no group, 1
                // directly inside a root group, 2 one level below that.
                var depth = 0;
                NetLogicOperationGroupViewModel current = OperationGroup;
                while (current != null)
                {
                    depth ++;
                    current = current.Parent;
                }

                return depth;
            }
        }

        /// <summary>
        /// The immediate sibling directly following this condition in its operation group
        /// </summary>
        internal NetLogicEquationTreeItemViewModel NextSibling
        {
            get
            {
                // Null when there is no group or this is its last child; otherwise the child at
                // the next position after this one.
                if (OperationGroup != null && this != OperationGroup?.Children.Last())
                {
                    return
                        OperationGroup.Children[OperationGroup.Children.IndexOf(this) + 1];
                }

                return null;
            }
        }

        /// <summary>
        /// The selected <see cref="NetLogicNetworkViewModel"/>
        /// </summary>
        public NetLogicNetworkViewModel Network
        {
            get { return _network; }
            set { SetProperty(ref _network, value); }
        }

        /// <summary>
        /// The selected <see cref="NetLogicNodeViewModel"/>
        /// </summary>
        public NetLogicNodeViewModel Node
        {
            get { return _node; }
            set { SetProperty(ref _node, value); }
        }

        /// <summary>
        /// The selected <see cref="NetLogicDeviceViewModel"/>
        /// </summary>
        public NetLogicDeviceViewModel Device
        {
            get { return _device; }
            set { SetProperty(ref _device, value); }
        }

        /// <summary>
        /// The selected <see cref="NetLogicDeviceTypeViewModel"/>
        /// </summary>
        public NetLogicDeviceTypeViewModel DeviceType
        {
            get { return _deviceType; }
            set { SetProperty(ref _deviceType, value); }
        }

        /// <summary>
        /// The selected normal <see cref="NetLogicStatusViewModel"/>
        /// </summary>
        public NetLogicStatusViewModel NormalStatus
        {
            get { return _normalStatus; }
            set { SetProperty(ref _normalStatus, value); }
        }

        /// <summary>
        /// The selected offnormal <see cref="NetLogicStatusViewModel"/>
        /// </summary>
        public NetLogicStatusViewModel OffnormalStatus
        {
            get { return _offnormalStatus; }
            set { SetProperty(ref _offnormalStatus, value); }
        }

        /// <summary>
        /// Is this condition active and in focus?
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set { SetProperty(ref _isActive, value); }
        }

        private void Load(NetLogicCondition model)
        {
            if (model != null)
            {
                // A null network on the model is looked up as -1, and a key the cache does not
                // know also falls back to the -1 entry.
                _network     = Cache.GetNetwork(model.Network ?? -1) ?? Cache.GetNetwork(-1);
                // Node and device are matched by Address within the chosen parent; no match leaves
                // them null.
                _node        = _network?.Nodes.FirstOrDefault(n => n.Address == model.Node);
                _device      = _node?.Devices.FirstOrDefault(d => d.Address == model.Device);
                // The device's own type wins over the model's DeviceType, which wins over the -1
                // entry.
                _deviceType  = _device?.DeviceType ?? Cache.GetDeviceType(model.DeviceType ?? -1) ?? Cache.GetDeviceType(-1);

                _isInverted  = model.IsInverted;

                if (model.IsOffnormal)
                {
                    _offnormalStatus = Cache.GetOffnormalStatus(model.Status ?? -1);
                    // Runs the pairing once for the loaded status, which may reset the opposite
                    // status and both lists.
                    UpdateOffnormalStatus();
                }
                else
                {
                    // The normal list has no "any" entry nor the statuses deleted on acknowledge;
                    // those are taken from the offnormal list, so they are saved back unchanged.
                    _normalStatus = Cache.GetNormalStatus(model.Status ?? -1) ?? Cache.GetOffnormalStatus(model.Status ?? -1);
                    UpdateNormalStatus();
                }
            }
            else
            {
                // A null model starts as a blank row: the -1 network and device type, and the node
                // and device whose Address is null.
                _network     = Cache.GetNetwork(-1);
                _node        = _network?.Nodes.FirstOrDefault(n => n.Address == null);
                _device      = _node?.Devices.FirstOrDefault(d => d.Address == null);
                _deviceType  = Cache.GetDeviceType(-1);
            }
        }

        /// <summary>
        /// When an applicable normal status is chosen, the normal list loses the cache's -2 entry,
        /// the offnormal list gains its -2 entry at the top if missing, and OffnormalStatus is set
        /// to it, which raises PropertyChanged and so runs UpdateOffnormalStatus in turn.
        /// </summary>
        private void UpdateNormalStatus()
        {
            if (NormalStatus != null && NormalStatus.IsNotApplicable == false)
            {
                var noNormalValuesStatus = Cache.GetNormalStatus(-2);
                var noOffnormalValuesStatus = Cache.GetOffnormalStatus(-2);

                NormalStatuses.Remove(noNormalValuesStatus);
                if (!OffnormalStatuses.Contains(noOffnormalValuesStatus))
                {
                    OffnormalStatuses.Insert(0, noOffnormalValuesStatus);
                }

                OffnormalStatus = noOffnormalValuesStatus;
            }
        }

        /// <summary>
        /// Mirror of UpdateNormalStatus: an applicable offnormal status removes the -2 entry from
        /// the offnormal list, adds the normal -2 entry to the top of the normal list if missing
        /// and selects it.
        /// </summary>
        private void UpdateOffnormalStatus()
        {
            if (OffnormalStatus != null &&OffnormalStatus.IsNotApplicable == false)
            {
                var noNormalValuesStatus    = Cache.GetNormalStatus(-2);
                var noOffnormalValuesStatus = Cache.GetOffnormalStatus(-2);
                OffnormalStatuses.Remove(noOffnormalValuesStatus);

                if (!NormalStatuses.Contains(noNormalValuesStatus))
                {
                    NormalStatuses.Insert(0, noNormalValuesStatus);
                }

                NormalStatus = noNormalValuesStatus;
            }
        }

        private void Add()
        {
            // Adding is left to the group; without a group nothing happens.
            OperationGroup?.Add();
        }

        private void Insert()
        {
            if (OperationGroup == null)
            {
                return;
            }

            // Inserting at this row's own index places the new blank row before it; at index 2
            // this row moves to 3.
            var index = OperationGroup.Children.IndexOf(this);
            var newCondition = new NetLogicConditionViewModel(null, Cache, Equation);

            OperationGroup.Children.Insert(index, newCondition);
            Equation.CurrentEquationItem = newCondition;
        }

        private void Remove()
        {
            // Checked again because the method can run without going through the command's
            // CanExecute.
            if (!CanRemove())
            {
                return;
            }

            // Held in a local so the checks below keep using the group this row was taken out of.
            var operationGroup = OperationGroup;

            OperationGroup.Children.Remove(this);

            // An emptied group removes itself, and so does a group whose only remaining child is
            // another group.
            if (operationGroup.Children.Count == 0)
            {
                operationGroup.Remove();
            }

            if (operationGroup.Children.Count == 1 && operationGroup.Children[0] is NetLogicOperationGroupViewModel)
            {
                operationGroup.Remove();
            }

            // Detaches from the root's TreeChanged and clears Equation, so members that read
            // Equation, such as Index, Name and Insert, cannot be used on this instance
            // afterwards.
            Equation.EquationTree[0].TreeChanged -= OnTreeChange;
            Equation = null;
        }

        private void Invert()
        {
            IsInverted = !IsInverted;
        }

        private void Indent()
        {
            if (!CanIndent())
            {
                return;
            }

            // Take children [A, G, C] where G is a group. Indenting C removes it and appends it to
            // G, while indenting A, which has no group before it, wraps A in a new group with the
            // same operator placed at index 0.
            var itemIndex = OperationGroup.Children.IndexOf(this);
            var operationGroup = OperationGroup;
            OperationGroup.Children.Remove(this);
            NetLogicOperationGroupViewModel newParent = null;

            if (itemIndex > 0)
            {
                newParent = operationGroup.Children[itemIndex - 1] as NetLogicOperationGroupViewModel;
            }

            if (newParent == null)
            {
                newParent = new NetLogicOperationGroupViewModel(Equation, Cache)
                {
                    OperatorType = operationGroup.OperatorType
                };
            }

            newParent.Children.Add(this);

            // Only a group without a Parent is inserted at the old position; a previous sibling
            // group that has one stays where it is.
            if (newParent.Parent == null)
            {
                operationGroup.Children.InsertSafe(itemIndex, newParent);
            }

            // Indent and Unindent clear the current item, whereas Insert selects the new row.
            Equation.CurrentEquationItem = null;
        }

        private void Unindent()
        {
            if (!CanUnindent())
            {
                return;
            }

            // With siblings left, this row moves into the grandparent at its group's index, which
            // places it before the group; a lone child instead has its whole group removed.
            if (OperationGroup.Children.Count > 1)
            {
                var itemIndex = OperationGroup.Children.IndexOf(this);
                var parentIndex = OperationGroup.Parent.Children.IndexOf(OperationGroup);
                var operationGroup = OperationGroup;
                var newParent = OperationGroup.Parent;

                OperationGroup.Children.Remove(this);

                // If only one nested group remains, the old group removes itself, and unless this
                // row was the first child its target index is raised by one.
                if (operationGroup.Children.Count == 1 && operationGroup.Children[0] is NetLogicOperationGroupViewModel)
                {
                    operationGroup.Remove();

                    if (itemIndex != 0)
                    {
                        parentIndex++;
                    }
                }

                newParent.Children.InsertSafe(parentIndex, this);
            }
            else
            {
                OperationGroup.Remove();
            }

            Equation.CurrentEquationItem = null;
        }

        private bool CanRemove()
        {
            // Removal needs a parent group or at least one sibling, so the sole child of a root
            // group stays; all three predicates are false without a group.
            return OperationGroup?.Parent != null || OperationGroup?.Children.Count > 1;
        }

        private bool CanUnindent()
        {
            return OperationGroup?.Parent != null;
        }

        private bool CanIndent()
        {
            // Indenting needs at least one sibling in the group.
            return OperationGroup?.Children.Count > 1;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Inversion changes Name and the LogicOperation text, and the group is notified so
                // tree listeners refresh.
                case "IsInverted":
                    OnPropertyChanged(new PropertyChangedEventArgs("LogicOperation"));
                    OnPropertyChanged(new PropertyChangedEventArgs("Name"));
                    OperationGroup?.NotifyTreeChanged();
                    break;
                case "Device":
                    // Only a device with an Address sets DeviceType; choosing a device with a null
                    // Address leaves the selected type as it is.
                    if (_device?.Address != null)
                    {
                        DeviceType = _device?.DeviceType;
                    }
                    break;
                case "NormalStatus":
                    UpdateNormalStatus();
                    break;
                case "OffnormalStatus":
                    UpdateOffnormalStatus();
                    break;
            }
        }

        /// <summary>
        /// Any tree change can shift this row's place among the descendant conditions, so Index and
        /// Name are raised again.
        /// </summary>
        private void OnTreeChange(object sender, EventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Index"));
            OnPropertyChanged(new PropertyChangedEventArgs("Name"));
        }

        private void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A Parent change flips the results of CanRemove and CanUnindent.
            if (e.PropertyName == "Parent")
            {
                RemoveCommand.RaiseCanExecuteChanged();
                UnindentCommand.RaiseCanExecuteChanged();
            }
        }

        private void OnParentChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A change among siblings affects CanIndent, CanRemove and this row's Index.
            IndentCommand.RaiseCanExecuteChanged();
            RemoveCommand.RaiseCanExecuteChanged();
            OnPropertyChanged(new PropertyChangedEventArgs("Index"));
            OnPropertyChanged(new PropertyChangedEventArgs("Name"));
        }

        private void OnEquationTreeRootChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Assumes items added to or removed from EquationTree are
            // NetLogicOperationGroupViewModel, since Cast throws otherwise; only the first new and
            // first old item are handled.
            if (e.NewItems != null)
            {
                e.NewItems.Cast<NetLogicOperationGroupViewModel>().First().TreeChanged += OnTreeChange;
            }

            if (e.OldItems != null)
            {
                e.OldItems.Cast<NetLogicOperationGroupViewModel>().First().TreeChanged -= OnTreeChange;
            }
        }
    }
}
