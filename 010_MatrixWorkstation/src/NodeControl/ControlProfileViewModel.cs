/*
 * Wraps a control profile as a named item for lists and exposes a command that requests control of
 * every node in the profile, plus a membership check that defers to the profile.
 */
using System;
using Matrix.Common;

namespace Matrix.Workstation.NodeControl
{
    internal sealed class ControlProfileViewModel : NamedValue
    {
        private ControlProfile Model { get; }

        public DelegateCommand RequestControlCommand { get; }
        public ControlProfileViewModel(ControlProfile model, Action<INode> requestControl)
            : base(model.Id, model.Name)
        {
            Model = model;

            RequestControlCommand = new DelegateCommand(() =>
            {
                // Calls requestControl once for each node held by the profile.
                model.Nodes.ForEach(requestControl);
            });
        }

        public bool HasNode(int network, string node)
        {
            return Model.HasNode(network, node);
        }
    }
}
