/*
 * Backs the client debugger pane. LoadCommand hooks the view permission and the debugger service
 * events and fills three bound lists, and CloseCommand undoes all of that. Each service
 * notification goes through a DelayedAction that calls the matching Update method, which rebuilds
 * its list from scratch inside Application.Current.InvokeUiIdle. Losing the CanOpen permission
 * runs the same teardown as CloseCommand.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Matrix.Common;
using Matrix.Common.Ui.ViewModels;
using Matrix.Workstation.Users;
using Prism.Mvvm;

namespace Matrix.Workstation.Client
{
    /// <summary>
    /// Provides methods and properties to support viewing client debug information.
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    internal sealed class ClientDebuggerPaneViewModel : BindableBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientDebuggerPaneViewModel"/> class.
        /// </summary>
        /// <param name="clientDebuggerService">An instance of a client debugger service.</param>
        public ClientDebuggerPaneViewModel(ClientDebuggerService clientDebuggerService, ClientDebuggerViewPermission permission)
        {
            ClientDebuggerService = clientDebuggerService;
            ViewPermission = permission;

            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
        }

        public ObservableCollection<NetworkDebugViewModel> Networks { get; } = new ObservableCollection<NetworkDebugViewModel>();

        public ObservableCollection<TransactionDebugViewModel> Transactions { get; } = new ObservableCollection<TransactionDebugViewModel>();

        public ObservableCollection<EventDebugViewModel> Events { get; } = new ObservableCollection<EventDebugViewModel>();

        private ClientDebuggerService ClientDebuggerService { get; }

        /// <summary>
        /// These stay null until Load runs, which is why every use of them goes through ?.
        /// </summary>
        private DelayedAction NetworkUpdateAction { get; set; }

        private DelayedAction TransactionUpdateAction { get; set; }

        private DelayedAction EventUpdateAction { get; set; }

        public ClientDebuggerViewPermission ViewPermission { get; }

        public ICommand LoadCommand { get; }

        public ICommand CloseCommand { get; }

        private void Load()
        {
            // Handlers are attached before the actions are created, so a notification arriving in
            // between finds a null action and is dropped; the initial refresh below covers it.
            ViewPermission.CanOpenChanged += OnCanOpenChanged;
            ClientDebuggerService.GatewayUpdated += OnGatewayUpdate;
            ClientDebuggerService.TransactionUpdated += OnTransactionUpdate;
            ClientDebuggerService.EventUpdated += OnEventUpdate;

            NetworkUpdateAction =
                       new DelayedAction(token => UpdateNetworkConnections(), 1000);
            TransactionUpdateAction = new DelayedAction(token => UpdateTransactionList(), 500);
            EventUpdateAction = new DelayedAction(token => UpdateEventList(), 1000);

            // Fills the lists right away, so the pane is not empty while it waits for the first
            // service notification.
            UpdateNetworkConnections();
            UpdateEventList();
            UpdateTransactionList();
        }

        /// <summary>
        /// Can run from CloseCommand, from OnCanOpenChanged, or from both, and even before Load
        /// ever ran. Removing a handler that is not attached does nothing, and the ?. calls skip
        /// actions that were never created.
        /// </summary>
        private void Close()
        {
            ViewPermission.CanOpenChanged -= OnCanOpenChanged;
            ClientDebuggerService.GatewayUpdated -= OnGatewayUpdate;
            ClientDebuggerService.TransactionUpdated -= OnTransactionUpdate;
            ClientDebuggerService.EventUpdated -= OnEventUpdate;

            NetworkUpdateAction?.Dispose();
            EventUpdateAction?.Dispose();
            TransactionUpdateAction?.Dispose();

            // Emptying the lists leaves nothing shown until Load fills them again.
            Networks.Clear();
            Events.Clear();
            Transactions.Clear();
        }

        private void UpdateNetworkConnections()
        {
            Application.Current.InvokeUiIdle(() =>
            {
                Networks.Clear();
                // Gateways are grouped by NetworkId, one entry per network: gateways on networks
                // 5, 5 and 7 give two entries, and the first holds two gateways. The label uses
                // the first gateway's NetworkName, and First cannot throw because a group is never
                // empty.
                foreach (var items in ClientDebuggerService.GetGateways().GroupBy(gw => gw.NetworkId))
                {
                    Networks.Add(new NetworkDebugViewModel(items.Key,
                        $"{items.Key.ToString(CultureInfo.CurrentCulture)} - {items.First().NetworkName}",
                        items.Select(gw => new GatewayDebugViewModel(gw.Name,
                            gw.NetworkType, gw.State, gw.ConnectionCount, gw.ConnectionTime,
                            gw.DisconnectTime)).ToList()));
                }
            });
        }

        private void UpdateTransactionList()
        {
            Application.Current.InvokeUiIdle(() =>
            {
                // Transactions and events are rebuilt the same way: clear the list, then add
                // everything from the service's current snapshot.
                Transactions.Clear();
                Transactions.AddRange(ClientDebuggerService.GetTransactions()
                    .Select(t => new TransactionDebugViewModel(t.Network, t.Node, t.Description, t.RetriesRemaining)));
            });
        }

        private void UpdateEventList()
        {
            Application.Current.InvokeUiIdle(() =>
            {
                Events.Clear();
                Events.AddRange(ClientDebuggerService.GetEvents()
                    .Select(e =>
                        new EventDebugViewModel(e.Address, e.Status, e.State, e.AcknowledgeState)));
            });
        }

        private void OnCanOpenChanged(object sender, EventArgs e)
        {
            // Only a change to false tears the pane's data down; a change to true does nothing
            // here, and data returns only through LoadCommand.
            if (!ViewPermission.CanOpen)
            {
                Close();
            }
        }

        private void OnGatewayUpdate(object sender, EventArgs e)
        {
            // Service notifications never rebuild a list directly; they only invoke the matching
            // action.
            NetworkUpdateAction?.Invoke();
        }

        private void OnTransactionUpdate(object sender, EventArgs e)
        {
            TransactionUpdateAction?.Invoke();
        }

        private void OnEventUpdate(object sender, EventArgs e)
        {
            EventUpdateAction?.Invoke();
        }
    }
}
