/*
 * System explorer entry for one client, captioned by its IP address, whose Load fills a two-row
 * property table of address and application type.
 */
using System.Collections.ObjectModel;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class SystemExplorerClientViewModel : SystemExplorerObjectViewModel
    {
        public SystemExplorerClientViewModel(string ipAddress, string type)
            : base(ipAddress)
        {
            this.Type = type;
        }

        public ObservableCollection<SystemExplorerPropertyValueViewModel> Properties { get; } = new ObservableCollection<SystemExplorerPropertyValueViewModel>();

        private string Type { get; }

        protected override void Load()
        {
            // The rows are built once, and later Load calls return here, so the two rows are never
            // added twice.
            if (this.Properties.Count > 0)
            {
                return;
            }

            // Name holds the IP address given to the base constructor.
            this.Properties.Add(new SystemExplorerPropertyValueViewModel(5464, "IP Address", this.Name));
            this.Properties.Add(new SystemExplorerPropertyValueViewModel(4787, "Application", this.Type));
        }
    }
}
