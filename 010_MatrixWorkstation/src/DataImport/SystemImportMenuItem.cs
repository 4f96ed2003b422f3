/*
 * Menu entry shown only when the current user may configure the system, re-checked on every user
 * change. Running it opens the import dialog and, if an address comes back, passes its bytes to
 * the import action.
 */
using System;
using Matrix.Common;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.DataImport
{
    internal sealed class SystemImportMenuItem : MenuItemViewModel
    {
        public SystemImportMenuItem(
            IUserLoginService userLoginService,
            SystemImportWindowDialog dialog,
            Action<byte[]> importFromIp)
            : base("Import System Data...".Translate())
        {
            Dialog = dialog;
            ImportFromIp = importFromIp;

            userLoginService.UserChanged.Subscribe(
                user =>
                {
                    IsVisible = userLoginService.User.Permissions.CanConfigureSystem;
                });
        }

        private SystemImportWindowDialog Dialog { get; }

        private Action<byte[]> ImportFromIp { get; }

        protected override void Execute()
        {
            var ipAddress = Dialog.Open();
            // Null means the dialog was closed without an accepted address, so nothing is
            // imported.
            if (ipAddress != null)
            {
                ImportFromIp(ipAddress);
            }
        }
    }
}
