/*
 * Lists and edits the nodes of the DeviceLocations table. LoadInternal builds the network choices
 * from the database and the node-type choices from IMstStatDB. It then wraps each record not on
 * network 1 in a NodeViewModel whose Network and Type select from those lists. Save walks
 * DeviceLocations and rewrites only the records whose LocationKey belongs to a dirty node.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// One node (DeviceLocations row): its network, address, description and type.
    /// </summary>
    internal sealed class NodeViewModel : ItemViewModel
    {
        public NodeViewModel(IRecordset record, IReadOnlyCollection<SelectorViewModel> networks, IReadOnlyCollection<SelectorViewModel> nodeTypes)
        {
            Id = (int)record["LocationKey"];
            // A Net value that is not among the choices leaves Network null, and Save then keeps
            // the stored network.
            Network = new SelectionValueViewModel(networks.FirstOrDefault(n => n.Id == (int)record["Net"]), networks);
            // int.MaxValue sets no practical length limit on the address.
            Address = new TextValueViewModel(record["Node"]?.ToString(), int.MaxValue);
            // Descriptions are limited to 40 characters.
            Description = new TextValueViewModel(record["Description"]?.ToString(), 40);
            // Both selections are built without a default choice, so neither can be cleared.
            Type = new SelectionValueViewModel(nodeTypes.FirstOrDefault(t => t.Id == (int)record["NodeType"]), nodeTypes);
        }

        public int Id { get; }

        public SelectionValueViewModel Network { get; }

        public TextValueViewModel Address { get; }

        public TextValueViewModel Description { get; }

        public SelectionValueViewModel Type { get; }
    }

    /// <summary>
    /// Editor grid of the nodes of the panel networks, in network and address order.
    /// </summary>
    internal sealed class NodesViewModel : ItemCollectionViewModel<NodeViewModel>
    {
        public NodesViewModel(DaoDatabase database, IMstStatDB mstStatDb)
            : base(database, "Nodes".Translate(5164))
        {
            MstStatDb = mstStatDb;
        }

        private IMstStatDB MstStatDb { get; }

        protected override void LoadInternal()
        {
            // The site network (1) holds no nodes.
            var networks = Database.GetSelectors("SELECT * FROM [Network] WHERE NetworkKey <> 1", "NetworkKey", "Description");
            // Sorted by name, like the network choices.
            var nodeTypes = MstStatDb.GetNodeTypes()
                .Select(nodeType => new SelectorViewModel(nodeType.Id, nodeType.Name))
                .OrderBy(nodeType => nodeType.Name)
                .ToList();

            using (var records = Database.GetRecordset("SELECT * FROM [DeviceLocations] WHERE Net <> 1"))
            {
                // Rows sort by network name and then by address as text, so address "10" comes
                // before "2". A node with no network sorts first.
                AddRange(records
                    .Select(x => new NodeViewModel(x, networks, nodeTypes))
                    .OrderBy(n => n.Network.Value?.Name)
                    .ThenBy(n => n.Address.Value));
            }
        }

        protected override IEnumerable<PropertyDefinitionViewModel> GetItemProperties()
        {
            // Network and Node keep the default frozen flag, so these two columns stay in view
            // while Description and Type scroll.
            yield return new PropertyDefinitionViewModel("Network".Translate(2456), nameof(NodeViewModel.Network));
            yield return new PropertyDefinitionViewModel("Node".Translate(2195), nameof(NodeViewModel.Address));
            yield return new PropertyDefinitionViewModel("Description".Translate(2169), nameof(NodeViewModel.Description), false);
            yield return new PropertyDefinitionViewModel("Type".Translate(2213), nameof(NodeViewModel.Type), false);
        }

        protected override void Save()
        {
            using (var updater = new DaoDatabaseBulkOperation(Database.FilePath, MatrixDb.MatDBPwd))
            {
                // Only dirty nodes are written, and ToDictionary throws if two of them share an
                // Id.
                var nodesById = this.Where(node => node.IsDirty).ToDictionary(node => node.Id);

                updater.BeginUpdate("DeviceLocations");
                while (!updater.IsEndOfFile)
                {
                    var node = nodesById.GetValueOrDefault((int)updater.GetValue("LocationKey"));
                    if (node != null)
                    {
                        updater.BeginEditRecord();
                        // A node whose network is not in the list keeps its network.
                        if (node.Network.Value != null)
                        {
                            updater.SetValue("Net", node.Network.Value.Id);
                        }

                        updater.SetValue("Node", node.Address.Value);
                        updater.SetValue("Description", node.Description.Value);
                        // A record whose type is not among the choices loads with none. Once that
                        // node is saved, it is written as NodeType.Undefined.
                        updater.SetValue("NodeType", node.Type.Value?.Id ?? NodeType.Undefined);
                        updater.EndRecord();
                    }

                    // Every record is advanced past, edited or not, so the loop reaches the end of
                    // the table.
                    updater.MoveNext();
                }
                updater.EndUpdate();
            }
        }
    }
}
