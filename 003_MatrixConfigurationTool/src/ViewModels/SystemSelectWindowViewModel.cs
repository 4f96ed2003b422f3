using System;
using System.Net;
using System.Windows.Input;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Chooses the system to configure and imports it into the configuration system: the live
    /// system of this workstation, a system database file, or the system of another workstation
    /// at an IP address. OriginSystem stays null until an import succeeds.
    /// </summary>
    internal sealed class SystemSelectWindowViewModel : BindableBase
    {
        public SystemSelectWindowViewModel(IMatrixFileSystem fileSystem, IDialogService dialogService, LocalSystemImporter localImporter, RemoteSystemImporter remoteImporter)
        {
            FileSystem = fileSystem;
            DialogService = dialogService;
            LocalImporter = localImporter;
            RemoteImporter = remoteImporter;
            LocalCommand = new DelegateCommand(() => Import(FileSystem.LiveSystem.MatrixDbFile, progress => LocalImporter.Import(progress)));
            FileCommand = new DelegateCommand(ImportFile);
            RemoteCommand = new DelegateCommand(ImportRemote);
            CloseCommand = new DelegateCommand(() => Exit?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler Exit;

        private IMatrixFileSystem FileSystem { get; }

        private IDialogService DialogService { get; }

        private LocalSystemImporter LocalImporter { get; }

        private RemoteSystemImporter RemoteImporter { get; }

        /// <summary>
        /// The imported system's database file, or the IP address of the workstation it came from.
        /// </summary>
        public string OriginSystem { get; private set; }

        public string IpAddress { get; set; }

        public ICommand LocalCommand { get; }

        public ICommand FileCommand { get; }

        public ICommand RemoteCommand { get; }

        public ICommand CloseCommand { get; }

        private void ImportFile()
        {
            var path = DialogService.LocateDatabase(FileSystem);
            if (path != null)
            {
                Import(path, progress => LocalImporter.Import(progress, path));
            }
        }

        private void ImportRemote()
        {
            var address = IpAddress?.Trim();
            if (!address.IsValidIPAddress())
            {
                DialogService.OpenMessage("Please enter a valid IP address.".Translate());
                return;
            }

            Import(address, progress => RemoteImporter.Import(progress, IPAddress.Parse(address).GetAddressBytes()));
        }

        /// <summary>
        /// Closes the window once the import has loaded the system; a failure leaves it open after
        /// a message.
        /// </summary>
        private void Import(string origin, Func<IProgressReporter, DataLoadResult> import)
        {
            var result = DataLoadResult.Failed;
            DialogService.ShowProgress(progress => result = import(progress), "Currently Importing...".Translate(6368));
            if (result != DataLoadResult.Loaded)
            {
                DialogService.OpenMessage("The system could not be imported.".Translate());
                return;
            }

            OriginSystem = origin;
            Exit?.Invoke(this, EventArgs.Empty);
        }
    }
}
