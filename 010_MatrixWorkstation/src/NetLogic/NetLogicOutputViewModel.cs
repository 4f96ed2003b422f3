/*
 * Edits one output of a net logic equation: the user picks a network, then a node, then a device,
 * then an action, and each pick narrows the next list. OnPropertyChange drives that cascade,
 * rebuilding Nodes, Devices and Actions and keeping the current pick only when it is still in the
 * new list. The view model also watches its own equation's outputs and the pane's equation list,
 * so IsMultiUse and InputEquations are raised again when other outputs or equations change. It
 * detaches those handlers once it is removed from its equation's outputs.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Matrix.Common.Db;
using Matrix.Workstation.ViewModels;
using System.Collections.Specialized;
using Infragistics.Collections;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicOutputViewModel : BindableBase
    {
        private bool _isTracking;
        private NetLogicNetworkViewModel _network;
        private NetLogicNodeViewModel _node;
        private NetLogicDeviceViewModel _device;
        private NetLogicDeviceTypeViewModel _deviceType;
        private NetLogicActionViewModel _action;
        private ObservableCollection<NetLogicActionViewModel> _actions;
        private ObservableCollection<NetLogicNodeViewModel> _nodes;
        private ObservableCollection<NetLogicDeviceViewModel> _devices;
        private bool _isSelected;

        /// <summary>
        /// Equations and Equation are set before Load, because the new-output branch of Load reads
        /// Equation.Outputs. The handlers are attached before Load, but Load writes the backing
        /// fields directly, so no change cascade runs while loading.
        /// </summary>
        public NetLogicOutputViewModel(NetLogicOutput model, NetLogicEditorOptionCache cache, NetLogicPaneViewModel mainViewModel, NetLogicEquationViewModel equation)
        {
            Cache = cache;
            Equations = mainViewModel.Equations;

            Equation = equation;

            mainViewModel.Equations.CollectionChanged += OnEquationCollectionChange;
            PropertyChanged += OnPropertyChange;
            Equation.Outputs.CollectionChanged += OnOutputCollectionChange;
            Equation.Outputs.ItemPropertyChanged += OnOutputChange;

            Load(model);
        }

        private NetLogicEditorOptionCache Cache { get; }

        private NetLogicEquationViewModel Equation { get; }

        private ObservableCollection<NetLogicEquationViewModel> Equations { get; }

        /// <summary>
        /// True when another output in any equation of the pane points at a device with the same
        /// key; false while no device is picked.
        /// </summary>
        public bool IsMultiUse
        {
            get
            {
                if (Device == null)
                {
                    return false;
                }

                foreach (var parentEquation in Equations)
                {
                    foreach (var ouput in parentEquation.Outputs
                        .Where(output => !ReferenceEquals(output, this) && output.Device != null))
                    {
                        if (ouput.Device.Key == Device.Key)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public ICollection<NetLogicEquationViewModel> InputEquations
        {
            get
            {
                // Builds a new list on each get of the equations whose conditions read this
                // output's device key; the list is empty while Device is null.
                return Equations.Where(e => Device != null && e.Conditions.Any(c => c.Device?.Key == Device.Key)).ToList();
            }
        }

        public bool IsTracking
        {
            get { return _isTracking; }
            set { SetProperty(ref _isTracking, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public ICollection<NetLogicNetworkViewModel> Networks { get; private set; }

        public ObservableCollection<NetLogicNodeViewModel> Nodes
        {
            get { return _nodes; }
            private set { SetProperty(ref _nodes, value); }
        }

        public ObservableCollection<NetLogicDeviceViewModel> Devices
        {
            get { return _devices; }
            private set { SetProperty(ref _devices, value); }
        }

        public ObservableCollection<NetLogicActionViewModel> Actions
        {
            get { return _actions; }
            private set { SetProperty(ref _actions, value); }
        }

        public NetLogicNetworkViewModel Network
        {
            get { return _network; }
            set { SetProperty(ref _network, value); }
        }

        public NetLogicNodeViewModel Node
        {
            get { return _node; }
            set { SetProperty(ref _node, value); }
        }

        public NetLogicDeviceViewModel Device
        {
            get { return _device; }
            set { SetProperty(ref _device, value); }
        }

        public NetLogicDeviceTypeViewModel DeviceType
        {
            get { return _deviceType; }
            private set { SetProperty(ref _deviceType, value); }
        }

        public NetLogicActionViewModel Action
        {
            get { return _action; }
            set { SetProperty(ref _action, value); }
        }

        private void Load(NetLogicOutput model)
        {
            // Excludes the -1 any network and orders the rest by name.
            Networks = Cache.GetNetworks()
                .Where(n => n.Id != -1)
                .OrderBy(n => n.Name)
                .ToList();

            if (model != null)
            {
                _network = Cache.GetNetwork(model.Network);
                // Dropping null addresses removes the shared any node, and the empty-array
                // fallback covers a network id the cache no longer knows.
                _nodes = new ObservableCollection<NetLogicNodeViewModel>(_network?.Nodes.Where(n => n.Address != null).OrderBy(n => n.Address).ToArray() ?? new NetLogicNodeViewModel[0]);
                _node = _nodes.FirstOrDefault(n => n.Address == model.Node);
                _devices = new ObservableCollection<NetLogicDeviceViewModel>(_node?.Devices.Where(d => d.Address != null).OrderBy(d => d.Address).ToArray() ?? new NetLogicDeviceViewModel[0]);
                _device = _devices.FirstOrDefault(d => d.Address == model.Device);
                _deviceType = _device?.DeviceType;
                _isTracking = model.IsTracking;

                // Actions are built only when network, node and device all resolved; otherwise
                // Actions and Action stay null.
                if (_device != null && _node != null && _network != null)
                {
                    _actions = new ObservableCollection<NetLogicActionViewModel>(Cache.GetActions(Device.Key));
                    _action = _actions.FirstOrDefault(a => a.Id == model.Action);
                }
            }
            else
            {
                // A new output starts on the network and node of the last output in this equation,
                // falling back to the first network and the first node. No device is picked, so
                // Actions stays null until Device is set.
                _network = Equation.Outputs.LastOrDefault()?.Network ?? Networks.FirstOrDefault();
                _nodes = new ObservableCollection<NetLogicNodeViewModel>(_network?.Nodes.Where(n => n.Address != null).OrderBy(n => n.Address).ToArray() ?? new NetLogicNodeViewModel[0]);
                _node = Equation.Outputs.LastOrDefault()?.Node ?? _nodes.FirstOrDefault();
                _devices = new ObservableCollection<NetLogicDeviceViewModel>(_node?.Devices.Where(d => d.Address != null).OrderBy(d => d.Address).ToArray() ?? new NetLogicDeviceViewModel[0]);
            }
        }

        /// <summary>
        /// Nothing here listens to condition edits, so callers raise this to refresh bindings on
        /// InputEquations.
        /// </summary>
        public void UpdateInputEquations()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(InputEquations)));
        }

        private void OnPropertyChange(object sender, PropertyChangedEventArgs e)
        {
            // SetProperty raises only on a real change. Switching Network from A to B rebuilds
            // Nodes; the old node is not in B's list, so Node becomes null, which empties Devices,
            // clears Device and DeviceType, and leaves Actions empty with Action null.
            switch (e.PropertyName)
            {
                case nameof(Devices):
                    // Keeps the current device only if that same instance is in the new list,
                    // otherwise sets null.
                    Device = Devices?.FirstOrDefault(d => d == Device);
                    break;
                case nameof(Nodes):
                    Node = Nodes?.FirstOrDefault(n => n == Node);
                    break;
                case nameof(Actions):
                    // Each new action list preselects its first action, or null when the list is
                    // empty.
                    Action = Actions.FirstOrDefault();
                    break;
                case nameof(Network):
                    Nodes = new ObservableCollection<NetLogicNodeViewModel>(Network?.Nodes.Where(n => n.Address != null).OrderBy(n => n.Address).ToArray() ?? new NetLogicNodeViewModel[0]);
                    break;
                case nameof(Node):
                    Devices = new ObservableCollection<NetLogicDeviceViewModel>(Node?.Devices.Where(d => d.Address != null).OrderBy(d => d.Address).ToArray() ?? new NetLogicDeviceViewModel[0]);
                    break;
                case nameof(Device):
                    DeviceType = Device?.DeviceType;
                    // A device change affects both the multi-use flag and which equations read the
                    // device.
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMultiUse)));
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(InputEquations)));
                    Actions = Device == null ? new ObservableCollection<NetLogicActionViewModel>() : new ObservableCollection<NetLogicActionViewModel>(Cache.GetActions(Device.Key));
                    break;
            }
        }

        private void OnOutputCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            // When this output is removed from its equation, it detaches from both collections so
            // the removed instance stops reacting. Any other add, remove or reset only raises
            // IsMultiUse again.
            if (e.OldItems != null && e.OldItems.Contains(this))
            {
                Equation.Outputs.CollectionChanged -= OnOutputCollectionChange;
                Equation.Outputs.ItemPropertyChanged -= OnOutputChange;
                Equations.CollectionChanged -= OnEquationCollectionChange;
            }
            else
            {
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMultiUse)));
            }
        }

        private void OnOutputChange(object sender, PropertyChangedEventArgs e)
        {
            // Another output changing its device can make this one multi-use or stop it being so.
            if (e.PropertyName == nameof(Device))
            {
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMultiUse)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(InputEquations)));
            }
        }

        /// <summary>
        /// Equations added or removed can bring in or take away outputs and conditions that use the
        /// same device.
        /// </summary>
        private void OnEquationCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMultiUse)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(InputEquations)));
        }
    }
}
