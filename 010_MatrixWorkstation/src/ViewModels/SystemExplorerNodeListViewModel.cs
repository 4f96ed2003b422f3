namespace Matrix.Workstation.ViewModels
{
    using Matrix.Common;

    /// <summary>
    /// System Explorer Node List ViewModel
    /// </summary>
    /// <seealso cref="Matrix.Workstation.ViewModels.SystemExplorerObjectViewModel" />
    internal sealed class SystemExplorerNodeListViewModel : SystemExplorerObjectViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemExplorerNodeListViewModel"/> class.
        /// </summary>
        public SystemExplorerNodeListViewModel()
            : base("Nodes".Translate(5164))
        {
            //// Nothing to do here
        }
    }
}
