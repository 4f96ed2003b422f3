namespace Matrix.Workstation.ViewModels
{
    using Matrix.Common;

    /// <summary>
    /// System Explorer Network List ViewModel
    /// </summary>
    /// <seealso cref="Matrix.Workstation.ViewModels.SystemExplorerObjectViewModel" />
    internal sealed class SystemExplorerNetworkListViewModel : SystemExplorerObjectViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemExplorerNetworkListViewModel"/> class.
        /// </summary>
        public SystemExplorerNetworkListViewModel()
            : base("Networks".Translate(6005))
        {
        }
    }
}
