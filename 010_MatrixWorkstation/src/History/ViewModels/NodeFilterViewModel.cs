/*
 * Represents a node in a filter tree with a fixed address and alias, a settable display name, and
 * a mutable device list filled by callers.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Matrix.Workstation.History.ViewModels
{
    internal sealed class NodeFilterViewModel : TreeFilterViewModel
    {
        private string _displayName;

        public ICollection<DeviceFilterViewModel> Devices { get; } = new List<DeviceFilterViewModel>();

        public NodeFilterViewModel(string address, string alias)
        {
            Address = address;
            Alias = alias;
        }

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public string Address { get; }

        public string Alias { get; }

        /// <summary>
        /// Only raises a Devices change notification so that bindings re-read the list. It is
        /// called for each node by the owning network's SortNodes.
        /// </summary>
        public void SortDevices()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Devices)));
        }
    }
}
