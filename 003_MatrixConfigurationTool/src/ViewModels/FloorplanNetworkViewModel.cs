using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Infragistics.Collections;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A network of the system tree beside floor plans, with its nodes.
    /// </summary>
    internal sealed class FloorplanNetworkViewModel : BindableBase
    {
        private string _name;

        public FloorplanNetworkViewModel(DbNetwork network, FloorplanSystemViewModel system)
        {
            System = system;
            Id = network.NetworkNum;
            _name = network.Description;
        }

        /// <summary>
        /// Orders networks by their number.
        /// </summary>
        public static IComparer<FloorplanNetworkViewModel> Comparer { get; } = Comparer<FloorplanNetworkViewModel>.Create((x, y) => x.Id.CompareTo(y.Id));

        private FloorplanSystemViewModel System { get; }

        public int Id { get; }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public ObservableCollection<FloorplanNodeViewModel> Nodes { get; } = new ObservableCollection<FloorplanNodeViewModel>();

        /// <summary>
        /// The nodes that the system's filter shows; the system refills it on each search.
        /// </summary>
        public ObservableCollectionExtended<FloorplanNodeViewModel> VisibleNodes { get; } = new ObservableCollectionExtended<FloorplanNodeViewModel>();

        /// <summary>
        /// Unfiltered, every network shows; filtered, only those with a visible node.
        /// </summary>
        public bool IsVisible => !System.IsFiltered || Nodes.Any(n => n.IsVisible);

        /// <summary>
        /// Adds a network created after loading to the system, in order.
        /// </summary>
        public void Insert()
        {
            System.Networks.InsertSorted(this, Comparer);
            Nodes.ForEach(n => n.ShowVisibleDevices());
            VisibleNodes.ReInitialize(Nodes.Where(n => n.IsVisible));
            if (IsVisible)
            {
                System.VisibleNetworks.InsertSorted(this, Comparer);
            }
        }

        public void Remove()
        {
            System.Networks.Remove(this);
            System.VisibleNetworks.Remove(this);
        }
    }
}
