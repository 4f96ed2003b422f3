/*
 * Edits the panel networks as a tree and writes them to the Matrix database. Load reads every
 * network except number 1, and each network view model reads its own gateways and nodes. Edits
 * stay in the view models, and deleted stored rows wait in two lists. Save checks every network,
 * deletes the queued gateways and then the queued networks, and has each network write itself
 * before its gateways and nodes. A node move is the exception: it is written at once by its
 * dialog. Load and Unload publish begin-edit and end-edit events around the session.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Matrix.Common;
using Prism.Events;
using Prism.Mvvm;
using LdcAppType = Matrix.Common.Interop.LdcSharedKernel.AppType;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Edits the panel networks (all but the site, network 1) in a tree of networks with their
    /// gateways and nodes: adds and deletes networks and gateways, names networks and nodes, moves
    /// a node to an NFN network, and opens the configuration program of a gateway.
    /// </summary>
    internal sealed class NetworksViewModel : BindableBase
    {
        /// <summary>
        /// Any tree item; the three Selected properties below cast it, so at most one of them is
        /// non-null at a time.
        /// </summary>
        private object _selectedItem;

        /// <summary>
        /// The CanExecute checks depend on the selection, and the SelectedItem setter re-raises
        /// them.
        /// </summary>
        public NetworksViewModel(IDataStore dataStore, IDialogService dialogService, IEventAggregator eventAggregator)
        {
            DataStore = dataStore;
            DialogService = dialogService;
            EventAggregator = eventAggregator;
            LoadCommand = new DelegateCommand(Load);
            UnloadCommand = new DelegateCommand(Unload);
            AddNetworkCommand = new DelegateCommand(AddNetwork);
            AddGatewayCommand = new DelegateCommand(AddGateway, () => SelectedNetwork != null);
            DeleteCommand = new DelegateCommand(Delete, CanDelete);
            MigrateNodeCommand = new DelegateCommand(MigrateNode, () => SelectedNode != null);
            ConfigureCommand = new DelegateCommand(Configure, () => SelectedGateway != null);
            // Save takes a bool and returns false when validation fails, in which case nothing is
            // written.
            SaveCommand = new DelegateCancelCommand(Save);
        }

        private IDataStore DataStore { get; }
        private IDialogService DialogService { get; }
        private IEventAggregator EventAggregator { get; }
        private IMatrixDB MatrixDb => DataStore.MatrixDb;
        /// <summary>
        /// Only rows already stored (Id not 0) are queued here; rows that were never stored are
        /// just dropped from the tree.
        /// </summary>
        private List<DbNetwork> DeletedNetworks { get; } = new List<DbNetwork>();
        private List<DbGateway> DeletedGateways { get; } = new List<DbGateway>();

        public ObservableCollection<PanelNetworkViewModel> Networks { get; } = new ObservableCollection<PanelNetworkViewModel>();

        /// <summary>
        /// Filled by Load and shared by every network's type list.
        /// </summary>
        public IReadOnlyCollection<NamedValueViewModel> NetworkTypes { get; private set; }

        /// <summary>
        /// The network, gateway or node selected in the tree.
        /// </summary>
        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                // SetProperty returns true only on a real change; then the derived selections and
                // the four selection-dependent commands are refreshed.
                if (SetProperty(ref _selectedItem, value))
                {
                    RaisePropertyChanged(nameof(SelectedNetwork));
                    RaisePropertyChanged(nameof(SelectedGateway));
                    RaisePropertyChanged(nameof(SelectedNode));
                    AddGatewayCommand.RaiseCanExecuteChanged();
                    DeleteCommand.RaiseCanExecuteChanged();
                    MigrateNodeCommand.RaiseCanExecuteChanged();
                    ConfigureCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public PanelNetworkViewModel SelectedNetwork => SelectedItem as PanelNetworkViewModel;
        public NetworkGatewayViewModel SelectedGateway => SelectedItem as NetworkGatewayViewModel;
        public NetworkNodeViewModel SelectedNode => SelectedItem as NetworkNodeViewModel;

        public ICommand LoadCommand { get; }
        public ICommand UnloadCommand { get; }
        public ICommand AddNetworkCommand { get; }
        public DelegateCommand AddGatewayCommand { get; }
        public DelegateCommand DeleteCommand { get; }
        public DelegateCommand MigrateNodeCommand { get; }
        public DelegateCommand ConfigureCommand { get; }
        public ICancelCommand SaveCommand { get; }

        private void Load()
        {
            EventAggregator.GetEvent<NetworksBeginEditEvent>().Publish();
            // Network 1 is left out, as MacroDatabase.GetNetworks also does.
            var networks = MatrixDb.GetNetworkList().ToList().Where(n => n.NetworkNum != 1).ToList();
            // The types offered are those the brand allows and those that a network already has.
            NetworkTypes = DataStore.MstStatDb.GetAppTypes()
                .Where(t => Brand.IsAppTypeAllowed((LdcAppType)t.Id) || networks.Any(n => n.NetworkType == t.Id))
                .Select(t => new NamedValueViewModel(t.Id, t.Name))
                .ToList();
            // Needed because NetworkTypes has a plain setter that raises nothing.
            RaisePropertyChanged(nameof(NetworkTypes));
            // Each stored network loads its gateways and nodes in its constructor, so this reads
            // the whole tree.
            Networks.AddRange(networks.Select(n => new PanelNetworkViewModel(n, NetworkTypes, MatrixDb)));
        }

        private void Unload()
        {
            // Unload writes nothing: unsaved edits and queued deletions are discarded before the
            // end-edit event.
            Networks.Clear();
            DeletedNetworks.Clear();
            DeletedGateways.Clear();
            EventAggregator.GetEvent<NetworksEndEditEvent>().Publish();
        }

        private void AddNetwork()
        {
            // NetworkNum is not set here, so the new network reports Id 0 and Save creates it with
            // NewNetwork. Its description starts as GetUniqueName over the descriptions already in
            // the tree.
            var network = new PanelNetworkViewModel(new DbNetwork { NetworkType = DbNetworkType.Nfn }, NetworkTypes, MatrixDb)
            {
                Description = { Value = Networks.Select(n => n.Description.Value).GetUniqueName(255) }
            };
            Networks.Add(network);
            SelectedItem = network;
        }

        private void AddGateway()
        {
            // The gateway starts with a default DbGateway and is stored only when its network
            // saves.
            var gateway = new NetworkGatewayViewModel(SelectedNetwork, new DbGateway());
            SelectedNetwork.Gateways.Add(gateway);
            SelectedItem = gateway;
        }

        /// <summary>
        /// A network is deleted only when it has no nodes; nodes are moved, not deleted.
        /// </summary>
        private bool CanDelete()
        {
            // With a node or nothing selected, SelectedNetwork is null, and null == 0 is false. A
            // network with one or more nodes also gives false.
            return SelectedGateway != null || SelectedNetwork?.Nodes.Count == 0;
        }

        private void Delete()
        {
            // A gateway is removed without asking, but a network needs a Yes first.
            if (SelectedGateway is NetworkGatewayViewModel gateway)
            {
                gateway.Network.Gateways.Remove(gateway);
                if (gateway.Id != 0)
                {
                    DeletedGateways.Add(gateway.Model);
                }
            }
            else if (SelectedNetwork is PanelNetworkViewModel network && DialogService.YesNo("Are you sure you want to delete %1?".Translate(network.Description.Value)))
            {
                // Taken before the removal, which clears the tree's selection.
                Networks.Remove(network);
                if (network.Id != 0)
                {
                    DeletedNetworks.Add(network.Model);
                    // The network's stored gateways are queued as well, because Save deletes
                    // gateways before networks.
                    DeletedGateways.AddRange(network.Gateways.Where(g => g.Id != 0).Select(g => g.Model));
                }
            }

            // Cleared even after a No, which also refreshes the commands' CanExecute.
            SelectedItem = null;
        }

        /// <summary>
        /// Opens the configuration program of the network's type at the gateway's address; an
        /// invalid address opens nothing.
        /// </summary>
        private void Configure()
        {
            // With no type chosen, the app type asked for is 0; a null app type opens nothing.
            var appType = DataStore.MstStatDb.GetAppType(SelectedGateway.Network.Type.Value?.Value ?? 0);
            if (appType != null)
            {
                new ApplicationConfigurationTool(appType).Open(SelectedGateway.IpAddress.Value);
            }
        }

        /// <summary>
        /// The move is written at once by the node migration window; the nodes are then read again.
        /// </summary>
        private void MigrateNode()
        {
            // A non-null result means the node moved. Since it left one network and joined
            // another, every network reloads its nodes, and the selection is cleared first because
            // the old node view model is gone.
            if (DialogService.MigrateNode(MatrixDb, SelectedNode.Model) != null)
            {
                SelectedItem = null;
                Networks.ForEach(n => n.LoadNodes());
            }
        }

        private bool Save(bool parameter)
        {
            // Only the first error, in tree order, is shown.
            var error = Networks.Select(n => n.ValidationError).FirstOrDefault(e => e != null);
            if (error != null)
            {
                DialogService.OpenMessage(error);
                return false;
            }

            // Gateways are deleted before networks, in the order they were queued.
            foreach (var gateway in DeletedGateways)
            {
                var deleted = gateway;
                MatrixDb.DeleteGateway(ref deleted);
            }

            foreach (var network in DeletedNetworks)
            {
                var deleted = network;
                MatrixDb.DeleteNetwork(ref deleted);
            }

            // Cleared so that a later Save does not delete the same rows again.
            DeletedGateways.Clear();
            DeletedNetworks.Clear();
            // Each network writes itself before its gateways. A new network therefore has its
            // number before its gateways copy it.
            Networks.ForEach(n => n.Save());
            return true;
        }
    }

    /// <summary>
    /// A network of the networks window with its gateways and nodes.
    /// </summary>
    internal sealed class PanelNetworkViewModel : BindableBase
    {
        public PanelNetworkViewModel(DbNetwork model, IReadOnlyCollection<NamedValueViewModel> types, IMatrixDB matrixDb)
        {
            Model = model;
            MatrixDb = matrixDb;
            Description = new RequiredTextViewModel(model.Description, () => RaisePropertyChanged(nameof(Name)));
            // The type is preselected by matching NetworkType; a type missing from the list leaves
            // no selection.
            Type = new SingleSelectionViewModel<NamedValueViewModel>(types.FirstOrDefault(t => t.Value == model.NetworkType), types);
            // Children is computed, so a change in either collection must raise it for the tree to
            // refresh.
            Gateways.CollectionChanged += (sender, e) => RaisePropertyChanged(nameof(Children));
            Nodes.CollectionChanged += (sender, e) => RaisePropertyChanged(nameof(Children));
            // A new network (Id 0) has nothing stored to load.
            if (Id != 0)
            {
                Gateways.AddRange(matrixDb.GetGatewayList(Id).ToList().Select(g => new NetworkGatewayViewModel(this, g)));
                LoadNodes();
            }
        }

        public DbNetwork Model { get; private set; }
        private IMatrixDB MatrixDb { get; }

        public int Id => Model.NetworkNum;

        public RequiredTextViewModel Description { get; }

        public string Name => Description.Value;

        public SingleSelectionViewModel<NamedValueViewModel> Type { get; }

        public ObservableCollection<NetworkGatewayViewModel> Gateways { get; } = new ObservableCollection<NetworkGatewayViewModel>();

        public ObservableCollection<NetworkNodeViewModel> Nodes { get; } = new ObservableCollection<NetworkNodeViewModel>();

        /// <summary>
        /// The gateways, then the nodes, as the tree shows them under the network.
        /// </summary>
        public IEnumerable<object> Children => Gateways.Cast<object>().Concat(Nodes);

        /// <summary>
        /// The first fault of the network, its gateways or its nodes: no name, an invalid or a
        /// repeated gateway address.
        /// </summary>
        public string ValidationError
        {
            get
            {
                if (!Description.IsValid)
                {
                    return "Please enter a Description".Translate(10145);
                }

                if (Gateways.Any(g => !g.IpAddress.IsValid))
                {
                    return "Invalid IP address".Translate() + ": " + Description.Value;
                }

                return Gateways.GroupBy(g => g.IpAddress.Value).Any(g => g.Count() > 1)
                    ? "This change will result in a duplicate entry.".Translate()
                    : null;
            }
        }

        public void LoadNodes()
        {
            Nodes.Clear();
            // Nodes are shown in Address order.
            Nodes.AddRange(MatrixDb.GetNodeList(Id).ToList().OrderBy(n => n.Address).Select(n => new NetworkNodeViewModel(n)));
        }

        public void Save()
        {
            var network = Model;
            network.Description = Description.Value;
            // With no type selected, the stored type is kept.
            network.NetworkType = Type.Value?.Value ?? Model.NetworkType;
            if (Id == 0)
            {
                // NewNetwork fills in the network through ref. Assigning it back to Model below
                // gives Id the new number before the gateways save.
                MatrixDb.NewNetwork(ref network, network.Description, network.NetworkType);
            }
            else if (Description.IsDirty || Type.IsDirty)
            {
                // A stored network is written only when its description or type changed.
                MatrixDb.WriteNetwork(ref network);
            }

            Model = network;
            // Commit clears the dirty state, so a second Save does not write again.
            Description.Commit();
            Type.Commit();
            Gateways.ForEach(g => g.Save(MatrixDb));
            Nodes.ForEach(n => n.Save(MatrixDb));
        }
    }

    /// <summary>
    /// A gateway of a network: the address through which the network is reached.
    /// </summary>
    internal sealed class NetworkGatewayViewModel : BindableBase
    {
        public NetworkGatewayViewModel(PanelNetworkViewModel network, DbGateway model)
        {
            Network = network;
            Model = model;
            // A null address is shown as an empty one, and editing it updates the tree label.
            IpAddress = new IpAddressViewModel(model.IPAddress ?? string.Empty, () => RaisePropertyChanged(nameof(Name)));
        }

        public PanelNetworkViewModel Network { get; }
        public DbGateway Model { get; private set; }
        public int Id => Model.GatewayKey;
        public IpAddressViewModel IpAddress { get; }
        public string Name => "Gateway".Translate() + " " + IpAddress.Value;

        public void Save(IMatrixDB matrixDb)
        {
            var gateway = Model;
            // The network number is copied on every save, so a gateway of a just-created network
            // gets the number it was assigned.
            gateway.NetworkNum = Network.Id;
            gateway.IPAddress = IpAddress.Value;
            // A new gateway is created; a stored one is written only when its address changed.
            if (Id == 0)
            {
                matrixDb.NewGateway(ref gateway, gateway.NetworkNum, gateway.IPAddress);
            }
            else if (IpAddress.IsDirty)
            {
                matrixDb.WriteGateway(ref gateway);
            }

            Model = gateway;
            IpAddress.Commit();
        }
    }

    /// <summary>
    /// A node of a network, whose description can be changed.
    /// </summary>
    internal sealed class NetworkNodeViewModel : BindableBase
    {
        public NetworkNodeViewModel(DbNode model)
        {
            Model = model;
            Description = new TextViewModel(model.Description);
        }

        public DbNode Model { get; private set; }
        public TextViewModel Description { get; }
        public string Name => "Node".Translate() + " " + Model.Address;

        public void Save(IMatrixDB matrixDb)
        {
            // Only the description is edited here, so an unchanged node is skipped.
            if (!Description.IsDirty)
            {
                return;
            }

            var node = Model;
            node.Description = Description.Value;
            matrixDb.WriteNode(ref node);
            Model = node;
            Description.Commit();
        }
    }
}
