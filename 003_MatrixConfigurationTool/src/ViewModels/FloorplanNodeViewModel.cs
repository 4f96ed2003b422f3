using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Infragistics.Collections;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A node (panel) of the system tree beside floor plans, with its devices.
    /// </summary>
    internal sealed class FloorplanNodeViewModel : BindableBase
    {
        private static readonly IComparer<FloorplanNodeViewModel> ByName = Comparer<FloorplanNodeViewModel>.Create((x, y) => Comparer<string>.Default.Compare(x.Name, y.Name));

        private string _description;

        public FloorplanNodeViewModel(DbNode node, FloorplanNetworkViewModel network, FloorplanSystemViewModel system)
        {
            Network = network;
            System = system;
            Address = node.Address;
            _description = node.Description;
        }

        private FloorplanSystemViewModel System { get; }

        public FloorplanNetworkViewModel Network { get; }

        public string Address { get; }

        public string Description
        {
            get => _description;
            set
            {
                if (SetProperty(ref _description, value))
                {
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// The address, with " - description" when there is one.
        /// </summary>
        public string Name => Address.AppendIfNotEmpty(Description, " - {0}");

        public ObservableCollection<FloorplanDeviceViewModel> Devices { get; } = new ObservableCollection<FloorplanDeviceViewModel>();

        /// <summary>
        /// The devices that the system's filter shows; the system refills it on each search.
        /// </summary>
        public ObservableCollectionExtended<FloorplanDeviceViewModel> VisibleDevices { get; } = new ObservableCollectionExtended<FloorplanDeviceViewModel>();

        /// <summary>
        /// Unfiltered, every node shows; filtered, only those with a visible device.
        /// </summary>
        public bool IsVisible => !System.IsFiltered || Devices.Any(d => d.IsVisible);

        /// <summary>
        /// Adds a node created after loading to its network, in order.
        /// </summary>
        public void Insert()
        {
            Network.Nodes.InsertSorted(this, ByName);
            ShowVisibleDevices();
            if (IsVisible)
            {
                Network.VisibleNodes.InsertSorted(this, ByName);
            }
        }

        /// <summary>
        /// Fills VisibleDevices from the devices' own IsVisible, for a node that no search has seen.
        /// </summary>
        internal void ShowVisibleDevices() => VisibleDevices.ReInitialize(Devices.Where(d => d.IsVisible));
    }
}
