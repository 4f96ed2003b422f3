/*
 * Row for a single node: it wraps the node model, keeps a link to its parent network row, and
 * exposes bindable controller, type and profile-membership values that the network and pane view
 * models set. Its command requests control of this one node through the shared action.
 */
using System;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.NodeControl
{
    internal sealed class ControlledNodeViewModel : ControlledItemViewModel
    {
        private string _controller;
        private string _type;
        private bool _isInProfile;
        public ControlledNodeViewModel(Action<INode> requestControl, INode model, ControlledNetworkViewModel network)
            : base (requestControl, model.Address)
        {
            Model = model;
            Network = network;

            RequestControlCommand = new DelegateCommand(() =>
            {
                requestControl(model);
            });
        }

        public INode Model { get; }
        public string Address { get { return Model.Address; } }
        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        public bool IsInProfile
        {
            get { return _isInProfile; }
            set { SetProperty(ref _isInProfile, value); }
        }

        public ControlledNetworkViewModel Network { get; }

        public string Controller
        {
            get { return _controller; }
            set { SetProperty(ref _controller, value); }
        }
    }
}
