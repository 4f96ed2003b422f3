namespace Matrix.Workstation.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using Matrix.Common;
    using Matrix.Common.Db;
    using Matrix.Common.Interop.LdcSharedKernel;
    using Matrix.Workstation.Client;
    using Prism.Mvvm;

    /// <summary>
    /// System Explorer Pane ViewModel
    /// </summary>
    internal sealed class SystemExplorerPaneViewModel : BindableBase
    {
        /// <summary>
        /// Backing field for SearchText
        /// </summary>
        private string _searchText;

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemExplorerPaneViewModel"/> class.
        /// </summary>
        /// <param name="matrixDataCache">The matrix data cache.</param>
        /// <param name="clientTransport">The client transport.</param>
        /// <param name="mstStatDb">The MST_STAT DB.</param>
        /// <param name="workstationData">The workstation data.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="deviceContextMenuViewModelFactory">The device context menu view model factory.</param>
        /// <param name="viewPermission">The user view permissions related to the events pane.</param>
        public SystemExplorerPaneViewModel(
            IMatrixDataCache matrixDataCache,
            IClientController clientTransport,
            IMstStatDB mstStatDb,
            WorkstationData workstationData,
            IEventAggregator eventAggregator,
            DeviceContextMenuViewModelFactory deviceContextMenuViewModelFactory,
            ViewPermission viewPermission)
        {
            this.ClientTransport = clientTransport;
            this.MstStatDb = mstStatDb;
            this.WorkstationData = workstationData;
            this.EventAggregator = eventAggregator;
            this.DeviceContextMenuViewModelFactory = deviceContextMenuViewModelFactory;
            this.ViewPermission = viewPermission;
            this.MatrixDataCache = matrixDataCache;
            // Search results are relabelled when the device label format changes. This handler is
            // never detached, so the workstation data keeps a reference to this pane.
            this.WorkstationData.DeviceLabelFormatChanged += this.OnEventLabelChanged;

            this.ShowDeviceCommand = new DelegateCommand<SystemExplorerDeviceViewModel>(this.ShowDevice);
            this.LoadCommand = new DelegateCommand(this.Load);
            this.CloseCommand = new DelegateCommand(this.Close);
        }

        /// <summary>
        /// Gets the matrix data cache.
        /// </summary>
        private IMatrixDataCache MatrixDataCache { get; }

        /// <summary>
        /// Gets the MST stat database.
        /// </summary>
        private IMstStatDB MstStatDb { get; }

        /// <summary>
        /// Gets the event aggregator.
        /// </summary>
        /// <value>
        /// The event aggregator.
        /// </value>
        private IEventAggregator EventAggregator { get; }

        /// <summary>
        /// Gets the workstation data.
        /// </summary>
        /// <value>
        /// The worskstation data.
        /// </value>
        private WorkstationData WorkstationData { get; }

        /// <summary>
        /// Gets the client transport.
        /// </summary>
        /// <value>
        /// The client transport.
        /// </value>
        private IClientController ClientTransport { get; }

        /// <summary>
        /// Gets the device context menu view model factory.
        /// </summary>
        /// <value>
        /// The device context menu view model factory.
        /// </value>
        private DeviceContextMenuViewModelFactory DeviceContextMenuViewModelFactory { get; }

        /// <summary>
        /// Gets the user view permissions related to the events pane.
        /// </summary>
        /// <value>
        /// The view permissions.
        /// </value>
        public ViewPermission ViewPermission { get; }

        /// <summary>
        /// Gets the system explorer object view models.
        /// </summary>
        /// <value>
        /// The system explorer object view models.
        /// </value>
        public ObservableCollection<SystemExplorerObjectViewModel> SystemExplorerObjects { get; } = new ObservableCollection<SystemExplorerObjectViewModel>();

        /// <summary>
        /// Gets the load command.
        /// </summary>
        /// <value>
        /// The load command.
        /// </value>
        public DelegateCommand LoadCommand { get; }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        /// <value>
        /// The close command.
        /// </value>
        public DelegateCommand CloseCommand { get; }

        /// <summary>
        /// Gets the show device command.
        /// </summary>
        /// <value>
        /// The show device command.
        /// </value>
        public DelegateCommand<SystemExplorerDeviceViewModel> ShowDeviceCommand { get; }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>
        /// The search text.
        /// </value>
        public string SearchText
        {
            get => this._searchText;
            set
            {
                if (this.SetProperty(ref this._searchText, value))
                {
                    // Every change to the text reruns the full device scan, including on each
                    // keystroke if the binding updates that often.
                    this.SearchDevicees(this.SearchText);
                }
            }
        }

        /// <summary>
        /// Gets the search results.
        /// </summary>
        /// <value>
        /// The search results.
        /// </value>
        public ObservableCollection<SystemExplorerDeviceViewModel> DeviceSearchResults { get; } = new ObservableCollection<SystemExplorerDeviceViewModel>();

        /// <summary>
        /// Loads the Pane.
        /// </summary>
        private void Load()
        {
            this.SystemExplorerObjects.Clear();
            var netListVM = new SystemExplorerNetworkListViewModel { IsExpanded = true };
            this.SystemExplorerObjects.Add(netListVM);

            // Networks with an address of 1 or below are left out of the tree.
            foreach (INetwork network in this.MatrixDataCache.Networks
                .Where(n => n.Address > 1).OrderBy(n => n.Name))
            {
                var networkVM = new SystemExplorerNetworkViewModel(network);
                netListVM.Children.Add(networkVM);

                var gatewayListVM = new SystemExplorerGatewayListViewModel();
                networkVM.Children.Add(gatewayListVM);
                // Gateways keep their source order, while nodes below are sorted by display name.
                gatewayListVM.Children.AddRange(network.Gateways.Select(gw => new SystemExplorerGatewayViewModel(gw, this.ClientTransport)));

                var nodeListVM = new SystemExplorerNodeListViewModel();
                networkVM.Children.Add(nodeListVM);
                nodeListVM.Children.AddRange(network.Nodes
                    .Select(n => new SystemExplorerNodeViewModel(n, this.DeviceContextMenuViewModelFactory, this.WorkstationData))
                    .OrderBy(n => n.Name));
            }

            var clientListVM = new SystemExplorerClientListViewModel() { IsExpanded = true };
            this.SystemExplorerObjects.Add(clientListVM);
            // A client whose application type is not found gets a null name.
            clientListVM.Children.AddRange(
                this.ClientTransport.GetClientConnections().Select(c => new SystemExplorerClientViewModel(c.IP.ToIPAddressString(), this.MstStatDb.GetAppType(c.AppType)?.Name)));

            // Reapplies any search text kept from before the pane was closed, because Close clears
            // the results but not the text.
            this.SearchDevicees(this.SearchText);
        }

        /// <summary>
        /// Closes the Pane.
        /// </summary>
        private void Close()
        {
            this.SystemExplorerObjects.Clear();
            this.DeviceSearchResults.Clear();
        }

        /// <summary>
        /// Shows the device.
        /// </summary>
        /// <param name="device">The device to show.</param>
        private void ShowDevice(SystemExplorerDeviceViewModel device)
        {
            if (device != null)
            {
                this.EventAggregator.Publish(new DeviceFocusChangedEvent(device.Model));
            }
        }

        /// <summary>
        /// Searchs the devicees.
        /// </summary>
        /// <param name="search">The search.</param>
        private void SearchDevicees(string search)
        {
            // Blank or whitespace-only text leaves the results empty rather than listing every
            // device.
            this.DeviceSearchResults.Clear();
            if (string.IsNullOrWhiteSpace(search))
            {
                return;
            }

            search = search.ToUpper(CultureInfo.CurrentCulture);
            // Splitting on single spaces can give empty terms for repeated spaces. An empty term
            // matches any field, so it does not narrow the search.
            string[] searchTerms = search.Split(' ');

            foreach (IDevice d in this.MatrixDataCache.Devices)
            {
                // ScreenId is 0 when the device has no icon, or its first icon has no screen.
                int screenId = d.Icons.FirstOrDefault()?.Screens.FirstOrDefault()?.Screen.Id ?? 0;
                bool matches = true;
                // Every term must match (AND). Each term may match a different field. For example,
                // "NET1 PUMP" matches a device on network NET1 whose description contains PUMP.
                foreach (string s in searchTerms)
                {
                    matches = d.Address.ToUpper(CultureInfo.CurrentCulture).Contains(s)
                        || d.Description.ToUpper(CultureInfo.CurrentCulture).Contains(s)
                        || d.Node.Description.ToUpper(CultureInfo.CurrentCulture).Contains(s)
                        || d.Node.Address.ToUpper(CultureInfo.CurrentCulture).Contains(s)
                        || d.Node.Network.Name.ToUpper(CultureInfo.CurrentCulture).Contains(s)
                        || (d.DeviceType.Description != null && d.DeviceType.Description.Translate(d.DeviceType.NumDescription).ToUpper(CultureInfo.CurrentCulture).Contains(s));

                    if (!matches)
                    {
                        break;
                    }
                }

                if (matches)
                {
                    this.DeviceSearchResults.Add(new SystemExplorerDeviceViewModel(d.Key, this.DeviceContextMenuViewModelFactory, d)
                    {
                        Alias = GetDeviceSearchAlias(d, this.WorkstationData.DeviceLabelFormat),
                        Description = d.Description,
                        DeviceType = d.DeviceType.Description.Translate(d.DeviceType.NumDescription),
                        ScreenId = screenId
                    });
                }
            }
        }

        /// <summary>
        /// Gets the device search alias.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="config">The configuration.</param>
        /// <returns>
        /// The device search alias.
        /// </returns>
        public static string GetDeviceSearchAlias(IDevice device, DeviceLabelFormat config)
        {
            StringBuilder bld = new StringBuilder();

            // Each part is followed by a space and the whole is trimmed at the end. Network "N1",
            // node "Hall" and device "D3" give "N1 Hall D3".
            if (config.NetLabel == NetworkDisplay.Name)
            {
                bld.Append(device.Node.Network.Name).Append(" ");
            }

            // A Description setting falls back to the node address when the description is empty.
            // Any other node setting adds nothing.
            if (config.NodeLabel == NodeDisplay.Description && !string.IsNullOrEmpty(device.Node.Description))
            {
                bld.Append(device.Node.Description).Append(" ");
            }
            else if (config.NodeLabel.In(NodeDisplay.Description, NodeDisplay.Name))
            {
                bld.Append(device.Node.Address).Append(" ");
            }

            // Same fallback for the device: an empty description falls back to the address, and
            // other settings omit the part.
            if (config.DeviceLabel == DeviceDisplay.Description && !string.IsNullOrEmpty(device.Description))
            {
                bld.Append(device.Description);
            }
            else if (config.DeviceLabel.In(DeviceDisplay.Description, DeviceDisplay.Id))
            {
                bld.Append(device.Address);
            }

            return bld.ToString().Trim();
        }

        /// <summary>
        /// Called when [event label changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnEventLabelChanged(object sender, EventArgs e)
        {
            foreach (SystemExplorerDeviceViewModel d in this.DeviceSearchResults)
            {
                // The device is looked up again by key, so the alias reflects current cache data,
                // not the instance captured at search time.
                d.Alias = GetDeviceSearchAlias(this.MatrixDataCache.GetDevice(d.Key), this.WorkstationData.DeviceLabelFormat);
            }
        }
    }
}
