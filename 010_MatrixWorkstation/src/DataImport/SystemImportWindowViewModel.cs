/*
 * Offers the other workstation message managers known to the client as import sources and
 * validates the chosen or typed address. Source and SelectedAddress are kept in step: picking a
 * source sets the address, and setting an address looks up the matching source or null. Each
 * address change also refreshes CanImport. Import stores the validated bytes in ResultIpAddress,
 * which the dialog reads after the window closes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Matrix.Common;
using Matrix.Workstation.Client;
using Prism.Mvvm;

namespace Matrix.Workstation.DataImport
{
    internal sealed class SystemImportWindowViewModel : BindableBase
    {
        private string _selectedAddress;

        private ImportSourceViewModel _source;

        public ObservableCollection<ImportSourceViewModel> Sources { get; } = new ObservableCollection<ImportSourceViewModel>();


        public SystemImportWindowViewModel(IClientController client, string localSystemId)
        {
            Client = client;
            LocalSystemId = localSystemId;
            LoadCommand = new DelegateCommand(Load);
            ImportCommand = new DelegateCancelCommand(Import);
        }

        private IClientController Client { get; }

        private string LocalSystemId { get; }

        public ICommand LoadCommand { get; }

        public ICancelCommand ImportCommand { get; }

        public byte[] ResultIpAddress { get; private set; }

        public ImportSourceViewModel Source
        {
            get { return _source; }
            set
            {
                // A null source leaves the typed address unchanged.
                if (SetProperty(ref _source, value) && value != null)
                {
                    SelectedAddress = _source.IpAddress;
                }
            }
        }

        public string SelectedAddress
        {
            get { return _selectedAddress; }
            set
            {
                if (SetProperty(ref _selectedAddress, value))
                {
                    // Writes the field rather than the Source setter, so the two setters do not
                    // call each other again. Typing an address that is not in the list sets Source
                    // to null and keeps the text.
                    _source = Sources.FirstOrDefault(s => s.IpAddress == SelectedAddress);
                    RaisePropertyChanged(nameof(Source));
                    RaisePropertyChanged(nameof(CanImport));
                }
            }
        }

        private void Load()
        {
            // Keeps only message manager connections and drops the local system's own id. Items
            // are appended, not replaced.
            Sources.AddRange(Client.GetClientConnections()
                .Where(
                    c =>
                        c.AppType == (int)Common.Interop.LdcSharedKernel.AppType.idWSMsgMngr &&
                        c.Id != LocalSystemId)
                .Select(c => new ImportSourceViewModel(c.IP.ToIPAddressString())));
            Source = Sources.FirstOrDefault();
        }

        /// <summary>
        /// Returns whether a usable address was stored; an invalid one leaves ResultIpAddress null.
        /// </summary>
        private bool Import(bool parameter)
        {
            ResultIpAddress = GetValidImportIPAddress(SelectedAddress);
            return ResultIpAddress != null;
        }

        public bool CanImport => GetValidImportIPAddress(SelectedAddress) != null;

        /// <summary>
        /// Returns null for blank text, text that does not parse, or an address that
        /// IPHelper.IsIPLocal reports as local. Otherwise it returns the parsed bytes.
        /// </summary>
        private byte[] GetValidImportIPAddress(string ipAddressText)
        {
            if (!string.IsNullOrWhiteSpace(ipAddressText))
            {
                var ipAddress = IPHelper.ValidateToByteArray(ipAddressText);
                if (ipAddress != null && !IPHelper.IsIPLocal(ipAddress))
                    return ipAddress;
            }
            return null;
        }
    }

    internal sealed class ImportSourceViewModel
    {
        public ImportSourceViewModel(string ipAddress)
        {
            IpAddress = ipAddress;
        }

        public string IpAddress { get; }
    }
}
