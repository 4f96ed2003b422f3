namespace Matrix.Workstation.ViewModels
{
    using System.Collections.ObjectModel;
    using Matrix.Common;

    /// <summary>
    /// System Explorer Network View Model
    /// </summary>
    /// <seealso cref="Matrix.Workstation.ViewModels.SystemExplorerObjectViewModel" />
    internal sealed class SystemExplorerNetworkViewModel : SystemExplorerObjectViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemExplorerNetworkViewModel"/> class.
        /// </summary>
        /// <param name="network">The network.</param>
        public SystemExplorerNetworkViewModel(INetwork network)
            : base(network.Name)
        {
            this.Network = network;
        }

        /// <summary>
        /// Gets the network.
        /// </summary>
        private INetwork Network { get; }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        public ObservableCollection<SystemExplorerPropertyValueViewModel> Properties { get; } = new ObservableCollection<SystemExplorerPropertyValueViewModel>();

        /// <summary>
        /// Loads this instance.
        /// </summary>
        protected override void Load()
        {
            // Network properties are built on first selection only. Later selections keep the same
            // values even if the network changes.
            if (this.Properties.Count > 0)
            {
                return;
            }

            this.Properties.Add(new SystemExplorerPropertyValueViewModel(2169, "Description", this.Network.Name));
            this.Properties.Add(new SystemExplorerPropertyValueViewModel(2456, "Network", this.Network.NetworkType.Name));
        }
    }
}
