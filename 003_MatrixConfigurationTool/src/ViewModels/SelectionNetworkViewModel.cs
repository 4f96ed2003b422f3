/*
 * Presents a network as an id and name pair; the database constructor uses NetworkNum as the id
 * and Description as the name.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    using Matrix.Common;

    internal sealed class SelectionNetworkViewModel : NamedValueViewModel
    {
        public SelectionNetworkViewModel(int id, string name)
            : base(id, name)
        {
        }

        public SelectionNetworkViewModel(DbNetwork network)
            : base(network.NetworkNum, network.Description)
        {
        }
    }
}
