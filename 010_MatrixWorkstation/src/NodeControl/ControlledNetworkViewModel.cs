/*
 * Row for one network that holds its nodes as child rows and a tri-state profile-membership flag
 * set by the pane. Its command requests control of every listed node.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.NodeControl
{
    internal sealed class ControlledNetworkViewModel : ControlledItemViewModel
    {
        private bool? _isInProfile = false;
        public ControlledNetworkViewModel(Action<INode> requestControl, INetwork model)
           : base (requestControl, model.Name)
        {
            Id = model.Address;
            Nodes = new ObservableCollection<ControlledNodeViewModel>();
            RequestControlCommand = new DelegateCommand(() =>
            {
                Nodes.Select(node => node.Model).ForEach(RequestControl);
            });

            // Undefined and gateway node types are skipped and the rest are sorted by address, so
            // the network command never targets those types. Controller falls back to the
            // translated "None" when the node has no controller IP.
            foreach (var node in model.Nodes.Where(no => !(no.NodeType.Id).In(NodeType.Undefined, NodeType.Gateway)).OrderBy(n => n.Address))
            {
                Nodes.Add(new ControlledNodeViewModel(requestControl, node, this)
                {
                    Type = node.NodeType.Name,
                    Controller = node.ControlledIpAddress ?? "None".Translate()
                });
            }
        }

        public int Id { get; }

        public ObservableCollection<ControlledNodeViewModel> Nodes { get; }

        public bool? IsInProfile
        {
            get { return _isInProfile; }
            set { SetProperty(ref _isInProfile, value); }
        }
    }
}
