/*
 * View models for a test monitoring screen. A profile wrapper answers whether a network/node pair
 * or a status id is included, while the network, node and status items carry bindable monitored
 * flags. Each network view model builds one node item per node of its INetwork, sorted by address.
 * The two levels are linked both ways: setting the network flag pushes it down to the nodes, and
 * UpdateIsInProfile pulls the nodes' flags back up into a nullable network flag. The Check
 * variants mirror the plain ones and also carry a dialog service and data cache passed in by the
 * caller.
 */
namespace Matrix.Workstation.ViewModels
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using Matrix.Common;

    using Prism.Mvvm;

    using Matrix.Common.Db;

    /// <summary>
    /// Wraps a MonitoringProfile, giving its Id and Name to the NamedValue base and passing both
    /// inclusion checks straight to the model.
    /// </summary>
    internal sealed class TestMonitoringProfileViewModel : NamedValue
    {
        public TestMonitoringProfileViewModel(MonitoringProfile model)
            : base(model.Id, model.Name)
        {
            Model = model;
        }

        private MonitoringProfile Model { get; }

        public bool IsIncluded(int network, string node)
        {
            return Model.IsIncluded(network, node);
        }

        public bool IsIncluded(int status)
        {
            return Model.IsIncluded(status);
        }
    }

    internal sealed class TestMonitoredNodeViewModel : BindableBase
    {
        /// <summary>
        /// Starts true, so a new node counts as monitored until the binding or SetIsInProfile
        /// changes it.
        /// </summary>
        private bool _isMonitored = true;

        private bool _isVisible = true;

        public TestMonitoredNodeViewModel(INode node)
        {
            Name = node.Address;
            // NodeId takes the address of the node's network, not of the node itself; Name holds
            // the node's own address.
            NodeId = node.Network.Address;
            NetworkName = node.Network.Name;
        }

        public string NetworkName { get; set; }

        public string Name { get; }

        public int NodeId { get; set; }

        public bool IsMonitored
        {
            get => _isMonitored;
            set => SetProperty(ref _isMonitored, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                SetProperty(ref _isVisible, value);
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }

        /// <summary>
        /// Writes the field directly and raises IsMonitored even when the value did not change. The
        /// network setter uses this to update nodes without going through SetProperty.
        /// </summary>
        internal void SetIsInProfile(bool isInProfile)
        {
            _isMonitored = isInProfile;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMonitored)));
        }
    }

    internal sealed class TestMonitoredNodeViewModelCheck : BindableBase
    {
        private bool _isMonitored = true;

        private bool _isVisible = true;

        public TestMonitoredNodeViewModelCheck(INode node, MatrixDataCache cache, IDialogService dialogService)
        {
            Name = node.Address;
            NodeId = node.Network.Address;
            NetworkName = node.Network.Name;
            // The dialog service and cache are stored exactly as given; nothing in this class
            // reads them.
            DialogService = dialogService;
            DataCache = cache;
        }

        public IDialogService DialogService { get; set; }

        public MatrixDataCache DataCache { get; set; }

        public string NetworkName { get; set; }

        public string Name { get; }

        public int NodeId { get; set; }

        public bool IsMonitored
        {
            get => _isMonitored;
            set => SetProperty(ref _isMonitored, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                SetProperty(ref _isVisible, value);
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }

        internal void SetIsInProfile(bool isInProfile)
        {
            _isMonitored = isInProfile;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMonitored)));
        }
    }

    internal sealed class TestMonitoredNetworkViewModelCheck : BindableBase
    {
        /// <summary>
        /// Nullable so the network can show a third, mixed state when its nodes disagree.
        /// </summary>
        private bool? _isMonitored = true;

        public ObservableCollection<TestMonitoredNodeViewModelCheck> Nodes { get; set; } = new ObservableCollection<TestMonitoredNodeViewModelCheck>();

        public TestMonitoredNetworkViewModelCheck(INetwork model, IDialogService dialogService, MatrixDataCache matrixDataCache)
        {
            Model = model;
            DialogService = dialogService;
            // Node items are added once, here, in ascending Address order; this class never
            // rebuilds the list afterwards.
            foreach (var n in model.Nodes.OrderBy(n => n.Address))
            {
                Nodes.Add(new TestMonitoredNodeViewModelCheck(n, matrixDataCache, DialogService));
            }
        }

        public IDialogService DialogService { get; set; }

        public INetwork Model { get; set; }

        public string Name => Model.Name;

        public int Id => Model.Address;

        public bool? IsMonitored
        {
            get => _isMonitored;
            set
            {
                // Only a real change to true or false reaches the nodes. Setting null, or the
                // value already held, leaves every node unchanged. For example, setting true while
                // the nodes hold false and true calls SetIsInProfile(true) on the first node only.
                if (SetProperty(ref _isMonitored, value) && value != null)
                {
                    Nodes.Where(node => node.IsMonitored != value.Value).ForEach(node => node.SetIsInProfile(value.Value));
                }
            }
        }

        /// <summary>
        /// This is the reverse direction of the setter. It recomputes the network flag from all
        /// node flags through ToTriState and writes the field directly, so the setter does not push
        /// the result back down to the nodes.
        /// </summary>
        internal void UpdateIsInProfile()
        {
            _isMonitored = Nodes.Select(n => (bool?)n.IsMonitored).ToTriState(true);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMonitored)));
        }
    }

    internal sealed class TestMonitoredStatusViewModel : BindableBase
    {
        private bool _isMonitored = true;

        public TestMonitoredStatusViewModel(Status model)
        {
            Id = model.Id;
            // The display name is produced by Translate from the model's OffNormalName and
            // NumOffNormal; only Id and this name are kept from the model.
            Name = model.OffNormalName.Translate(model.NumOffNormal);
        }

        public int Id { get; }

        public string Name { get; }

        public bool IsMonitored
        {
            get => _isMonitored;
            set => SetProperty(ref _isMonitored, value);
        }
    }

    internal sealed class TestMonitoredNetworkViewModel : BindableBase
    {
        /// <summary>
        /// Follows the same pattern as the Check network view model, but holds plain node items
        /// with no dialog service or cache.
        /// </summary>
        private bool? _isMonitored = true;

        public ObservableCollection<TestMonitoredNodeViewModel> Nodes { get; set; } = new ObservableCollection<TestMonitoredNodeViewModel>();

        public TestMonitoredNetworkViewModel(INetwork model)
        {
            Model = model;
            foreach (var n in model.Nodes.OrderBy(n => n.Address))
            {
                Nodes.Add(new TestMonitoredNodeViewModel(n));
            }
        }

        public INetwork Model { get; set; }

        public string Name => Model.Name;

        public int Id => Model.Address;

        public bool? IsMonitored
        {
            get => _isMonitored;
            set
            {
                if (SetProperty(ref _isMonitored, value) && value != null)
                {
                    Nodes.Where(node => node.IsMonitored != value.Value).ForEach(node => node.SetIsInProfile(value.Value));
                }
            }
        }

        internal void UpdateIsInProfile()
        {
            _isMonitored = Nodes.Select(n => (bool?)n.IsMonitored).ToTriState(true);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsMonitored)));
        }
    }
}
