using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A network of a control profile: a tri-state group of its nodes, true when all are in the
    /// profile, false when none are, null when some are.
    /// </summary>
    internal sealed class ControlProfileNetworkViewModel : BindableBase
    {
        private bool? _isInProfile = false;
        private IEnumerable<ControlProfileNodeViewModel> _nodes = Enumerable.Empty<ControlProfileNodeViewModel>();

        public ControlProfileNetworkViewModel(DbControlProfileNetwork model)
            : this(model.NetworkNum, model.Description)
        {
            Nodes = model.Nodes
                .OrderBy(node => node.NodeAddress)
                .Select(node => new ControlProfileNodeViewModel(this, node.NodeAddress, node.Description, node.NodeType, false))
                .ToObservableCollection();
        }

        private ControlProfileNetworkViewModel(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }

        public IEnumerable<ControlProfileNodeViewModel> Nodes
        {
            get => _nodes;
            private set
            {
                _nodes = value;
                UpdateIsInProfile();
            }
        }

        public bool? IsInProfile
        {
            get => _isInProfile;
            set
            {
                // Null (some nodes) is only shown; true or false is copied to every node.
                if (SetProperty(ref _isInProfile, value) && value != null)
                {
                    Nodes.Where(node => node.IsInProfile != value.Value).ForEach(node => node.SetIsInProfile(value.Value));
                }
            }
        }

        /// <summary>
        /// Recomputes the group from its nodes without pushing a value back to them.
        /// </summary>
        internal void UpdateIsInProfile()
        {
            _isInProfile = Nodes.Select(n => n.IsInProfile).ToTriState();
            OnPropertyChanged(nameof(IsInProfile));
        }

        public ControlProfileNetworkViewModel Clone()
        {
            var networkClone = new ControlProfileNetworkViewModel(Id, Name);
            networkClone.Nodes = Nodes.Select(node => node.Clone(networkClone)).ToObservableCollection();
            return networkClone;
        }
    }

    internal sealed class ControlProfileNodeViewModel : BindableBase
    {
        private bool _isInProfile;

        public ControlProfileNodeViewModel(ControlProfileNetworkViewModel network, string address, string description, string type, bool isInProfile)
        {
            Network = network;
            Address = address;
            Description = description;
            Type = type;
            _isInProfile = isInProfile;
        }

        /// <summary>
        /// The address, followed by " - " and the description when the description is not empty.
        /// </summary>
        public string Name => Address.AppendIfNotEmpty(Description, " - {0}");

        public string Type { get; }

        public string Address { get; }

        public string Description { get; }

        public ControlProfileNetworkViewModel Network { get; }

        public bool IsInProfile
        {
            get => _isInProfile;
            set
            {
                if (SetProperty(ref _isInProfile, value))
                {
                    Network.UpdateIsInProfile();
                }
            }
        }

        /// <summary>
        /// Used by the network when it sets all its nodes; it does not call back into the network.
        /// </summary>
        internal void SetIsInProfile(bool isInProfile)
        {
            _isInProfile = isInProfile;
            OnPropertyChanged(nameof(IsInProfile));
        }

        public ControlProfileNodeViewModel Clone(ControlProfileNetworkViewModel network)
        {
            return new ControlProfileNodeViewModel(network, Address, Description, Type, IsInProfile);
        }
    }
}
