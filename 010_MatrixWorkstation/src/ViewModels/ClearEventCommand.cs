/*
 * Builds the Clear Event menu entry for one event. On execution it asks the operator to confirm,
 * naming the network, node and device, and only after confirmation does it ask the client
 * controller to clear the event. CanExecute just returns the enabled flag supplied by the creator.
 */
using System.Text;
using Matrix.Common;
using Matrix.Workstation.Client;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class ClearEventCommand : NamedCommand
    {
        public ClearEventCommand(IPromptDialog promptDialog, IEvent @event, IClientController client, User user, bool enabled, KeyPermissions keyPermissions)
            : base("Clear Event".Translate())
        {
            PromptDialog = promptDialog;
            Event = @event;
            Client = client;
            IsEnabled = enabled;
            KeyPermissions = keyPermissions;
            User = user;
        }

        private IPromptDialog PromptDialog { get; }
        private KeyPermissions KeyPermissions { get; }
        private IEvent Event { get; }
        private IClientController Client { get; }
        private User User { get; }

        public bool IsEnabled { get; set; }

        public override void Execute(object parameter)
        {
            // Node and device each fall back to their address when their description is empty.
            var builder = new StringBuilder(Event.Network.Name);
            builder.Append(" ").Append(Event.Node.Description.DefaultIfEmpty(Event.Node.Address));
            builder.Append(" ").Append(Event.Device.Description.DefaultIfEmpty(Event.Device.Address));

            if (PromptDialog.OpenPrompt("Remove Event for '%1'?".Translate(builder.ToString()), "Are you sure?".Translate()))
            {
                // A missing user gives an empty name in the history text instead of a null
                // reference.
                var description = "User %1 cleared event".Translate(User?.NameFml ?? string.Empty);
                // The event is identified by its network, node and device addresses plus card
                // number, facility code and status; the last argument is the inverse of the key
                // permission flag.
                Client.ClearEvent(Event.Network.Address, Event.Node.Address, Event.Device.Address, Event.CardNumber, Event.CardFacilityCode, Event.StatusId, description, !KeyPermissions.CanUlControl);    
            }
        }

        public override bool CanExecute(object parameter)
        {
            return IsEnabled;
        }
    }
}
