/*
 * Lists every gateway for editing and writes changes back. Load offers networks as choices and
 * sorts gateways by network name. Save walks the BaseGateway table in one bulk pass and rewrites
 * only rows whose item is dirty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    internal sealed class GatewaysViewModel : ItemCollectionViewModel<GatewayViewModel>
    {
        public GatewaysViewModel(DaoDatabase database) : base(database, "Gateways".Translate(5023))
        {
        }

        protected override void LoadInternal()
        {
            // NetworkKey 1 is left out of the choices, so a gateway stored on network 1 loads with
            // no selection.
            var networks = SelectorViewModelExtensions.GetSelectors(Database, $"SELECT * FROM Network WHERE NetworkKey <> {1}", "NetworkKey", "Description");

            using (var recordset = Database.GetRecordset("SELECT * FROM [BaseGateway]"))
            {
                // Sorting reads Network.Value.Name; a gateway whose network is not in the list
                // has no selection and sorts first.
                AddRange(recordset.Select(x => new GatewayViewModel(x, networks)).OrderBy(n => n.Network.Value?.Name));
            }
        }

        protected override IEnumerable<PropertyDefinitionViewModel> GetItemProperties()
        {
            yield return new PropertyDefinitionViewModel("Network".Translate(2456), "Network", false);
            yield return new PropertyDefinitionViewModel("IP Address".Translate(5464), "IpAddress", false);
        }

        protected override void Save()
        {
            using (var operation = new DaoDatabaseBulkOperation(Database.FilePath, MatrixDb.MatDBPwd))
            {
                // ToDictionary throws on a repeated key; each item's Id comes from its GatewayKey
                // field.
                var itemsById = this.ToDictionary(i => i.Id);
                operation.BeginUpdate("BaseGateway");
                // Rows with no matching item, or whose item is unchanged, are left as they are but
                // still passed by MoveNext.
                while (!operation.IsEndOfFile)
                {
                    var id = (int)operation.GetValue("GatewayKey");
                    var item = itemsById.GetValueOrDefault(id);
                    if (item?.IsDirty == true)
                    {
                        operation.BeginEditRecord();
                        // A gateway whose network is not in the list keeps its network.
                        if (item.Network.Value != null)
                        {
                            operation.SetValue("NetworkKey", item.Network.Value.Id);
                        }
                        // The IP address is written for every dirty item, whether or not its
                        // network was kept.
                        operation.SetValue("IPAddress", item.IpAddress.Value);
                        operation.EndRecord();
                    }
                    operation.MoveNext();
                }
                operation.EndUpdate();
            }
        }
    }
}
