/*
 * Holds a node's address and display name. The database constructor builds the name with
 * AppendIfNotEmpty from the address, the node description and the " - {0}" format.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    using Matrix.Common;

    internal sealed class SelectionNodeViewModel
    {
        #region Constructors

        public SelectionNodeViewModel(string address, string name)
        {
            this.Address = address;
            this.Name = name;
        }

        public SelectionNodeViewModel(DbNode node)
            : this(node.Address, node.Address.AppendIfNotEmpty(node.Description, " - {0}"))
        {
        }

        #endregion

        #region Properties

        public string Address { get; }

        public string Name { get; }

        #endregion
    }
}
