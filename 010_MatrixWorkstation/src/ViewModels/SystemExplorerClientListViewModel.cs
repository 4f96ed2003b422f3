/*
 * System explorer entry for the client list; it only supplies its caption, "Clients" run through
 * Translate.
 */
using Matrix.Common;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class SystemExplorerClientListViewModel : SystemExplorerObjectViewModel
    {
        public SystemExplorerClientListViewModel()
            : base("Clients".Translate(5119))
        {
        }
    }
}
