/*
 * Base for network and node rows: it holds the display name and the shared control-request action,
 * and leaves RequestControlCommand for each subclass to assign in its constructor.
 */
using System;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.Workstation.NodeControl
{
    internal class ControlledItemViewModel : BindableBase
    {
        public ControlledItemViewModel(Action<INode> requestControl, string name)
        {
            RequestControl = requestControl;
            Name = name;
        }

        protected Action<INode> RequestControl { get; }

        public string Name { get; }

        public DelegateCommand RequestControlCommand { get; protected set; }
    }
}
