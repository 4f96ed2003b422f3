/*
 * Represents a network in a filter tree with a fixed id and name, and a mutable list of node
 * entries filled by callers.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Matrix.Workstation.History.ViewModels
{
    internal sealed class NetworkFilterViewModel : TreeFilterViewModel
    {
        public ICollection<NodeFilterViewModel> Nodes { get; } = new List<NodeFilterViewModel>();

        public NetworkFilterViewModel(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }

        /// <summary>
        /// Raises a Nodes change notification first, then has each node raise its own Devices
        /// notification.
        /// </summary>
        public void SortNodes()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Nodes)));

            Nodes.ForEach(n => n.SortDevices());
        }
    }
}
