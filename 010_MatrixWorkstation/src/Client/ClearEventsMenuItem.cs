/*
 * A menu command that asks the user to confirm, then tells the client controller to clear events.
 * It passes a log message naming the current user and a flag taken from the key permissions. The
 * view permission given to the constructor goes to the base class along with the translated
 * caption.
 */
using Matrix.Common;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.Client
{
    /// <summary>
    /// A menu item that allows the user to clear all events from all workstations.
    /// </summary>
    /// <threadsafety static="false" instance="false"/>
    /// <seealso cref="PermissionMenuItem"/>
    internal sealed class ClearEventsMenuItem : PermissionMenuItem
    {
        public ClearEventsMenuItem(IClientController clientTransport,
            IUserLoginService userLoginServer, IPromptDialog promptDialog, ClientDebuggerViewPermission viewPermission, KeyPermissions keyPermissions)
            : base("Clear All Events".TranslateUi(), viewPermission)
        {
            ClientTransport = clientTransport;
            UserLoginServer = userLoginServer;
            PromptDialog = promptDialog;
            KeyPermissions = keyPermissions;
        }

        private IClientController ClientTransport { get; }

        private IUserLoginService UserLoginServer { get; }

        private IPromptDialog PromptDialog { get; }

        private KeyPermissions KeyPermissions { get; }


        /// <summary>
        /// Raises the click event for the menu.
        /// </summary>
        protected override void Execute()
        {
            var message = "This will clear all events on this and all other workstations.".Translate();
            var caption = "Clear All Events Confirmation.".Translate();
            // Nothing is sent unless OpenPrompt returns true.
            if (PromptDialog.OpenPrompt(message, caption))
            {
                // If no user is logged in, User?.NameFml gives null as the name argument; the
                // second argument is true exactly when CanUlControl is false.
                ClientTransport.ClearEvents("User %1 cleared all events".Translate(UserLoginServer.User?.NameFml), !KeyPermissions.CanUlControl);
            }
        }
    }
}
