/*
 * A menu item that asks for confirmation and then shuts the workstation down; it is visible only
 * to users who may configure the system, and visibility is recomputed on every user change.
 */
using System;
using Matrix.Common;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Users;
using System.Reactive.Linq;

namespace Matrix.Workstation
{
    internal sealed class ExitMenuItem : MenuItemViewModel
    {
        public ExitMenuItem(IPromptDialog promptDialog, ShutdownService shutdownService, IUserLoginService userLoginService)
            : base("Exit".TranslateUi(3346))
        {
            PromptDialog = promptDialog;
            ShutdownService = shutdownService;
            UserLoginService = userLoginService;

            // The subscription covers later user changes, and the direct call sets visibility for
            // the user already present at construction.
            UserLoginService.UserChanged.Subscribe(_ => UpdateIsVisible());
            UpdateIsVisible();
        }

        private IPromptDialog PromptDialog { get; }
        private ShutdownService ShutdownService { get; }
        private IUserLoginService UserLoginService { get; }

        protected override void Execute()
        {
            // Shutdown runs only after the user confirms, and ShutdownService can still refuse,
            // for example while test monitoring is active.
            if (PromptDialog.OpenPrompt("Are you sure you wish to exit?".Translate(585), "Exit Confirmation".Translate(955)))
            {
                ShutdownService.Shutdown();
            }
        }

        private void UpdateIsVisible()
        {
            IsVisible = UserLoginService.User.Permissions.CanConfigureSystem;
        }
    }
}
