/*
 * Wraps one BaseGateway record for editing: its key, an editable IP address and a network chosen
 * from the given list by NetworkKey.
 */
using System.Linq;
using System.Collections.Generic;
using Matrix.Common.Db;
using Matrix.ConfigurationTool;
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    internal sealed class GatewayViewModel : ItemViewModel
    {
        public GatewayViewModel(IRecordset record, IReadOnlyCollection<SelectorViewModel> networks)
        {
            Id = (int) record["GatewayKey"];
            IpAddress = new IpAddressViewModel((string)record["IPAddress"]);
            // If no selector has this NetworkKey, the selection starts empty.
            Network = new SelectionValueViewModel(networks.FirstOrDefault(nt => nt.Id == (int) record["NetworkKey"]), networks);
        }

        public int Id { get; }
        public IpAddressViewModel IpAddress { get; }
        public SelectionValueViewModel Network { get; }
    }
}
