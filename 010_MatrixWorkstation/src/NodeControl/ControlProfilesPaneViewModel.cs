/*
 * Backs a pane that lists networks with their nodes alongside the available control profiles, and
 * marks which nodes belong to the selected profile. LoadCommand fills both lists from the data
 * cache, selects the first profile and subscribes to node updates, which refresh each node row's
 * controller and type. CloseCommand clears both lists and disposes that subscription. The
 * requestControl action is handed down to every network, node and profile view model, so all their
 * commands route through the same action.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.Workstation.NodeControl
{
    internal sealed class ControlProfilesPaneViewModel : BindableBase
    {
        public ControlProfilesPaneViewModel(
            Users.ViewPermission viewPermission,
            IMatrixDataCache matrixDataCache,
            Action<INode> requestControl,
            IObservable<NodeUpdateEvent> nodeUpdate)
        {
            ViewPermission = viewPermission;
            MatrixDataCache = matrixDataCache;
            RequestControl = requestControl;
            NodeUpdate = nodeUpdate;

            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
        }

        private IObservable<NodeUpdateEvent> NodeUpdate { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private Action<INode> RequestControl { get; }
        private IDisposable NodeUpdateSubscription { get; set; }

        public Users.ViewPermission ViewPermission { get; }

        public ObservableCollection<ControlledNetworkViewModel> Networks { get; }
            = new ObservableCollection<ControlledNetworkViewModel>();

        public ObservableCollection<ControlProfileViewModel> Profiles { get; }
            = new ObservableCollection<ControlProfileViewModel>();

        public ICommand LoadCommand { get; }
        public ICommand CloseCommand { get; }

        private ControlProfileViewModel _currentProfile;

        public ControlProfileViewModel CurrentProfile
        {
            get { return _currentProfile; }
            set
            {
                // Membership flags are recomputed only when the selection really changes to a
                // non-null profile; setting null leaves the flags from the previous profile in
                // place.
                if (SetProperty(ref _currentProfile, value))
                    if (_currentProfile != null)
                    {
                        foreach (var network in Networks)
                        {
                            foreach (ControlledNodeViewModel node in network.Nodes)
                                node.IsInProfile = _currentProfile.HasNode(network.Id, node.Address);

                            // The network flag is tri-state: false when no node is in the profile,
                            // true when every node is, null when only some are. For example, 2 of
                            // 3 nodes in the profile gives null. A network with no nodes stays
                            // false.
                            bool? isInProfile = false;
                            if (network.Nodes.Any(n => n.IsInProfile))
                                isInProfile = network.Nodes.All(n => n.IsInProfile) ? true : (bool?)null; 

                            network.IsInProfile = isInProfile;
                        }
                    }
            }
        }

        private void Load()
        {
            LoadNetworks();
            LoadProfiles();
            // Networks and profiles are loaded before the subscription starts, so incoming updates
            // can find their rows.
            NodeUpdateSubscription = NodeUpdate.Select(e => e.Node).Subscribe(OnNodeControlUpdate);
        }

        private void Close()
        {
            Networks.Clear();
            Profiles.Clear();
            NodeUpdateSubscription?.Dispose();
        }

        private void LoadNetworks()
        {
            Networks.Clear();
            // Only networks with an address above 1 get a row.
            foreach (INetwork network in MatrixDataCache.Networks.Where(n => n.Address > 1))
                Networks.Add(new ControlledNetworkViewModel(RequestControl, network));
        }

        private void LoadProfiles()
        {
            Profiles.Clear();
            foreach (ControlProfile profile in MatrixDataCache.ControlProfiles)
                Profiles.Add(new ControlProfileViewModel(profile, RequestControl));

            // Selecting the first profile, or null when there are none, runs the membership pass
            // in the CurrentProfile setter.
            CurrentProfile = Profiles.FirstOrDefault();
        }

        private void OnNodeControlUpdate(INode node)
        {
            // Updates for a network or node that has no row are ignored. A node with no controller
            // IP shows the translated "None".
            ControlledNetworkViewModel network = Networks.FirstOrDefault(n => n.Id == node.Network.Address);
            ControlledNodeViewModel controlledNode = network?.Nodes.FirstOrDefault(n => n.Address == node.Address);
            if (controlledNode != null)
            {
                controlledNode.Controller = node.ControlledIpAddress ?? "None".Translate();
                controlledNode.Type = node.NodeType.Name;
            }
        }
    }
}
