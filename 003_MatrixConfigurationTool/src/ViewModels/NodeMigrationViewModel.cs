/*
 * Moves a node to a new address on an Nfn network that the user picks. The view model lists the
 * Nfn networks, with the node's current network preselected. Submit creates the target node and
 * copies the old node's monitoring profile assignments, control profile node entries and audio
 * points to it. It then hands the devices to a DeviceMigrator whose address translator depends on
 * the old node type. Devices that could not be moved go to an edit dialog, and the old node is
 * deleted only once no devices remain at its location; GetResult returns null unless Submit
 * finished.
 */
using System;
using System.Windows.Input;

using Prism.Mvvm;

using Matrix.Common;

using System.Linq;


namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Holds the chosen network number in NewNetwork, while NewAddress holds the node number as
    /// entered rather than the address that Nfn.GetNodeAddress derives from it.
    /// </summary>
    internal sealed class NodeMigration
    {
    public NodeMigration(int newNetwork, int newAddress)
        {
        NewNetwork = newNetwork;
        NewAddress = newAddress;
        }

    public int NewNetwork { get; }

    public int NewAddress { get; }
    }

    internal sealed class NodeMigrationViewModel : BindableBase
        {
        public event EventHandler Close;

        private IMatrixDB MatrixDb { get; }

        private IDialogService DialogService { get; }

        private DbNode Node { get; }

        /// <summary>
        /// Set only at the end of Submit, so GetResult can tell a finished migration from a dialog
        /// closed by CloseCommand.
        /// </summary>
        private bool IsSaved { get; set; }

        public SingleSelectionViewModel<MigrationNetworkViewModel> Network { get; }

        /// <summary>
        /// Node number on the target network; Nfn.GetNodeAddress converts it to an address before
        /// any lookup or write.
        /// </summary>
        public int NodeNumber { get; set; } = 1;

        public ICommand CloseCommand { get; }
        public ICommand SubmitCommand { get; }

        public NodeMigrationViewModel(IDialogService dialogService, DbNode node, IMatrixDB matrixDb)
            {
            this.DialogService = dialogService;
            this.MatrixDb = matrixDb;
            this.Node = node;

            var networks = this.MatrixDb.GetNetworkList().ToList().Where(n => n.NetworkType == DbNetworkType.Nfn).Select(n => new MigrationNetworkViewModel(n)).ToList();
            // Preselects the entry whose value equals the node's network number; when the node is
            // on no listed Nfn network, FirstOrDefault passes null as the initial selection.
            this.Network = new SingleSelectionViewModel<MigrationNetworkViewModel>(networks.FirstOrDefault(n => n.Value == node.NetworkNum), networks);

            this.CloseCommand = new DelegateCommand(() => this.Close?.Invoke(this, EventArgs.Empty));
            this.SubmitCommand = new DelegateCommand(this.Submit);
            }

        private void Submit()
        {
        var toNode = new DbNode();

        // If a node already exists at the target address, Submit shows a message and returns
        // before writing anything, and Close is not raised.
        if (this.MatrixDb.GetNode(ref toNode, this.Network.Value.Value, Nfn.GetNodeAddress(this.NodeNumber)))
            {
            this.DialogService.OpenMessage("Specified node number is already in use. Please choose another node number".Translate(10199), "");
            return;
            }

        // The new node keeps the old node's description and type.
        this.MatrixDb.NewNode(ref toNode, this.Network.Value.Value, Nfn.GetNodeAddress(this.NodeNumber), this.Node.Description, this.Node.NodeType);

        // Every assignment that points at the old network and address gets a matching one for the
        // new node; the old assignments are not removed here.
        foreach (var monitoringProfile in this.MatrixDb.GetMonitoringProfileList().ToList())
            {
            foreach (var network in this.MatrixDb.GetMonitoringProfileAssignmentList(monitoringProfile.MonitoringProfileKey).ToList())
                {
                if (network.NetworkNum == this.Node.NetworkNum && network.NodeAddress == this.Node.Address)
                    {
                    var monitoringProfileAssignment = new DbMonitoringProfileAssignment();
                    this.MatrixDb.NewMonitoringProfileAssignment(ref monitoringProfileAssignment, monitoringProfile.MonitoringProfileKey, 0, toNode.NetworkNum, toNode.Address);
                    }
                }
            }

        // Control profile node entries for the old node are copied to the new node in the same
        // way.
        foreach (var controlProfile in this.MatrixDb.GetControlProfileList().ToList())
            {
            foreach (var network in this.MatrixDb.GetControlProfileNodeList(controlProfile.ControlProfileKey).ToList())
                {
                if (network.NetworkNum == this.Node.NetworkNum && network.NodeAddress == this.Node.Address)
                    {
                    var controlProfileNetwork = new DbControlProfileNode();
                    this.MatrixDb.NewControlProfileNode(ref controlProfileNetwork, controlProfile.ControlProfileKey, toNode.NetworkNum, toNode.Address);
                    }
                }
            }

        var fromNode = this.Node;
        // Audio points refer to nodes by key, so the old node's key is fetched once for the
        // comparison below.
        string fromNodeKey = this.MatrixDb.GetNodeKey(ref fromNode);

        foreach (var zone in this.MatrixDb.GetAudioGroupList().ToList())
            {
            foreach (var audioPoint in this.MatrixDb.GetAudioPointList(zone.AudioGroupKey).ToList())
                {
                if (audioPoint.LinkType != DbLinkType.Node)
                    {
                    continue;
                    }

                if (audioPoint.LinkKey == fromNodeKey)
                    {
                    var newZonePoint = new DbAudioPoint();
                    // The copy keeps the group, link type and zone number but links to the new
                    // node's key.
                    this.MatrixDb.NewAudioPoint(ref newZonePoint, audioPoint.AudioGroupKey, audioPoint.LinkType, this.MatrixDb.GetNodeKey(ref toNode), audioPoint.ZoneNum);
                    }
                }
            }

        var deviceMigrator = new DeviceMigrator(MatrixDb, DialogService, GetNodeTranslator(Node.NodeType));
        // Returns the devices it left unmigrated; only a non-empty list opens the edit dialog.
        var unmigrated = deviceMigrator.Migrate(Node.NetworkNum, Node.Address, toNode.NetworkNum, toNode.Address);

        if (unmigrated.Count > 0)
            {
            this.DialogService.EditUnmigratedDevices(this.MatrixDb, unmigrated);
            }

        // The old node is kept while any device is still at its location, for example a device
        // left unmigrated after the dialog.
        if (this.MatrixDb.GetDeviceListByLocation(this.Node.NetworkNum, this.Node.Address).ToList().Count == 0)
            {
            this.MatrixDb.DeleteNode(ref fromNode);
            }

        this.IsSaved = true;

        this.Close?.Invoke(this, EventArgs.Empty);
    }

        private static IDeviceAddressTranslator GetNodeTranslator(int nodeType)
        {
            // Afp200 and AFP200NIC share one translator, and any node type not listed gets
            // DefaultTranslator.
            return nodeType switch
            {
                (int)DbNodeTypeEnum.Afp200
                or (int)DbNodeTypeEnum.AFP200NIC => new Afp200ToNfnTranslator(),
                (int)DbNodeTypeEnum.Afp400 => new Afp400ToNfnTranslator(),
                (int)DbNodeTypeEnum.Am2020 => new Am2020ToNfnTranslator(),
                (int)DbNodeTypeEnum.AFP400SPB => new Afp400SpbtoNfnTranslator(),
                _ => new DefaultTranslator()
            };
        }

        public NodeMigration GetResult()
            {
            // Reports the selected network's value and the node number as entered, or null when
            // Submit never completed.
            return this.IsSaved ? new NodeMigration(this.Network.Value.Value, this.NodeNumber) : null;
            }
        }

    internal sealed class MigrationNetworkViewModel : NamedValueViewModel
        {
        /// <summary>
        /// The network number becomes the value that the constructor compares with the node's
        /// NetworkNum, and the description becomes the shown name.
        /// </summary>
        public MigrationNetworkViewModel(DbNetwork network)
            : base(network.NetworkNum, network.Description)
            {
            }
        }
    }
