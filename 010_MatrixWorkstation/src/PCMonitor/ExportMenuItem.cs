/*
 * Menu item that sends the system database to all workstations through the client controller. It
 * is shown only to users who may configure the system. It is blocked with a warning while test
 * monitoring is active, and it asks for confirmation before sending.
 */
namespace Matrix.Workstation.PCMonitor
{
    using System;
    using Matrix.Workstation.Client;
    using Matrix.Workstation.Users;
    using Matrix.Workstation.ViewModels;
    using Matrix.Common;
    using static Matrix.Common.TranslatorExtensions;

    internal sealed class ExportMenuItem : MenuItemViewModel
    {
        public ExportMenuItem(IClientController client, IUserLoginService userLoginService, IPromptDialog promptDialog, IMatrixDataCache matrixDataCache)
            : base(Translate("Export System Data To All Workstations", 6276))
        {
            this.Client = client;
            this.PromptDialog = promptDialog;
            this.MatrixDataCache = matrixDataCache;
            // Visibility follows each user change, using the current user's CanConfigureSystem
            // permission.
            userLoginService.UserChanged.Subscribe(user => this.IsVisible = userLoginService.User.Permissions.CanConfigureSystem);
        }

        private IMatrixDataCache MatrixDataCache { get; }

        private IClientController Client { get; }

        private IPromptDialog PromptDialog { get; }

        protected override void Execute()
        {
            // The null check lets the item run without a data cache. Test monitoring stops the
            // export before the prompt appears.
            if (this.MatrixDataCache is not null && this.MatrixDataCache.IsTestMonitoringActive)
            {
                new DialogService().OpenMessage(MLStrings.ExportToAllWSProhibitedOnTestMonitoringActive, MLStrings.Warning);
                return;
            }

            // The update is sent only after the user confirms. Declining does nothing.
            if (this.PromptDialog.OpenPrompt(MLStrings.ExportToAllWSConfirm))
            {
                this.Client.SendDatabaseUpdate();
            }
        }
    }
}
