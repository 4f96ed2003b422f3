namespace Matrix.Workstation.ViewModels
{
    using Matrix.Common;

    /// <summary>
    /// System Explorer Gateway List ViewModel
    /// </summary>
    /// <seealso cref="Matrix.Workstation.ViewModels.SystemExplorerObjectViewModel" />
    internal sealed class SystemExplorerGatewayListViewModel : SystemExplorerObjectViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemExplorerGatewayListViewModel"/> class.
        /// </summary>
        public SystemExplorerGatewayListViewModel()
            : base("Gateways".Translate(5023))
        {
            //// Nothing to do here
        }
    }
}
