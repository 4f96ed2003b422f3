/*
 * Shows the import window modally with a fresh view model each time. After it closes, returns the
 * view model's accepted address bytes, or null if none was accepted.
 */
using System.Windows;
using Matrix.Workstation.Client;

namespace Matrix.Workstation.DataImport
{
    internal sealed class SystemImportWindowDialog
    {
        public SystemImportWindowDialog(IClientController client, string localSystemId)
        {
            Client = client;
            LocalSystemId = localSystemId;
        }

        private IClientController Client { get; }
        private string LocalSystemId { get; }

        public byte[] Open()
        {
            var viewModel = new SystemImportWindowViewModel(Client, LocalSystemId);
            var dialog = new SystemImportWindow(viewModel);
            dialog.ShowDialog();

            return viewModel.ResultIpAddress;
        }
    }
}
