/*
 * Tracks a node's control status with change notification, plus the device view models that
 * register themselves when built.
 */
using System.Collections.Generic;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class FloorplanNodeViewModel : BindableBase
    {
        private bool _hasControl;

        public FloorplanNodeViewModel(INode node)
        {
            Key = node.Key;
            HasControl = node.HasControl;
        }

        public string Key { get; }

        public bool HasControl
        {
            get { return _hasControl; }
            // A change refreshes the left image of bound icons whose device is on this node.
            set { SetProperty(ref _hasControl, value); }
        }

        public ICollection<FloorplanDeviceViewModel> Devices { get; } = new List<FloorplanDeviceViewModel>();
    }
}
