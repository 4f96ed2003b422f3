/*
 * Node leaf of the monitoring tree. It copies the node address and its network's address and name
 * at construction, so the pane can match nodes and build tab names without the source node. Name
 * simply returns Address.
 */
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class TestMonitoringNodesModel : BindableBase
    {
        private bool _isExpanded = false;
        private bool _isSelected;

        public TestMonitoringNodesModel(INode node)
        {
            Address = node.Address;
            NetworkAddress = node.Network.Address;
            NetworkName = node.Network.Name;
        }

        public string Name => Address;
        public string Address { get; }

        public int NetworkAddress { get; }

        public string NetworkName { get; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
