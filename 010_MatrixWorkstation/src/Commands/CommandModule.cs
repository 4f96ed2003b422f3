/*
 * Builds the workstation's command services from the data, user, client, history and advise-event
 * modules. It also registers the macro menu item and the macro pane, and, when acknowledgement
 * follows the panel, the silence and reset view models. Initialize creates the shared services in
 * dependency order, so the file locator and permissions exist before the executor and macro
 * services that take them. MacroPaneViewModel fills its lists from the macro cache when its load
 * command runs, splitting ungrouped macros from named groups, and empties them on close. Each
 * MacroViewModel wraps one macro and runs it through the shared MacroExecuter.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Prism.Commands;
using Prism.Mvvm;
using DelegateCommand = Prism.Commands.DelegateCommand;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Matrix.Workstation.AdviseEvents;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.Commands
{
    /// <summary>
    /// Holds the command services for the module's lifetime; the public ones are set only in
    /// IModule.Initialize and stay null until it has run.
    /// </summary>
    internal sealed class CommandModule : IModule, IDisposable
    {
        /// <summary>
        /// Only stores the sibling modules; every service that depends on them is built later in
        /// Initialize.
        /// </summary>
        public CommandModule(
            ModularizationModule modularization,
            DataModule data,
            UserModule user,
            ClientModule client,
            HistoryModule history,
            AdviseEventModule adviseEvent)
        {
            Modularization = modularization;
            Data = data;
            User = user;
            Client = client;
            History = history;
            AdviseEvent = adviseEvent;
        }

        private ModularizationModule Modularization { get; }
        private DataModule Data { get; }
        private UserModule User { get; }
        private ClientModule Client { get; }
        private HistoryModule History { get; }
        private AdviseEventModule AdviseEvent { get; }
        public MacroExecuter MacroExecuter { get; private set; }
        public CommandPermissions CommandPermissions { get; private set; }
        public CommandFileLocator CommandFileLocator { get; private set; }
        public DeviceCommandExecutor DeviceCommandExecutor { get; private set; }
        public DeviceCommandAccessor DeviceCommandAccessor { get; private set; }
        private SystemSilenceCommander SystemSilenceCommander { get; set; }
        public SystemResetCommander SystemResetCommander { get; set; }
        public LogClientController LogClientController { get; private set; }

        /// <summary>
        /// Order matters here. CommandFileLocator and CommandPermissions feed
        /// DeviceCommandExecutor, and all three feed the MacroCommandService that MacroExecuter
        /// wraps, so moving a line above its inputs would pass a null service.
        /// </summary>
        void IModule.Initialize()
        {
            CommandFileLocator = new CommandFileLocator(Data.MatrixFileSystem, Data.MstStatDb);
            CommandPermissions = new CommandPermissions(Data.MatrixDataCache, User.UserLoginService, Data.KeyPermissions);
            DeviceCommandExecutor = new DeviceCommandExecutor(CommandFileLocator, Client.ClientTransport, History.CommandLogger, User.UserLoginService);
            // The macro command service is kept only inside MacroExecuter and is not exposed as a
            // property.
            var macroCommandService = new MacroCommandService(CommandFileLocator, CommandPermissions, Data.MatrixDataCache, DeviceCommandExecutor);
            MacroExecuter = new MacroExecuter(Modularization.DialogService, User.UserLoginService, macroCommandService, AdviseEvent.AdviseEventsRepository, new MacroCommandSelectionDialog(), History.CommandLogger, Data.KeyPermissions);
            DeviceCommandAccessor = new DeviceCommandAccessor(CommandFileLocator, CommandPermissions);
            LogClientController = new LogClientController(Client.ClientTransport, History.CommandLogger, User.UserLoginService);

            // The silence and reset commanders and their view models exist only when
            // AckFollowsPanel is set; otherwise both properties stay null, and Dispose allows for
            // that.
            if (Data.SystemConfiguration.AckFollowsPanel)
            {
                SystemSilenceCommander = new SystemSilenceCommander(Modularization.EventAggregator, User.UserLoginService, Client.ClientTransport, Data.SystemConfiguration, Data.MatrixDataCache, History.CommandLogger);
                SystemResetCommander = new SystemResetCommander(User.UserLoginService, Client.ClientTransport, Data.SystemConfiguration, Data.MatrixDataCache, History.CommandLogger);

                Modularization.ViewModelLocator.Register<SilenceCommandViewModel>(new SilenceCommandViewModel(SystemSilenceCommander));
                Modularization.ViewModelLocator.Register<ResetCommandViewModel>(new ResetCommandViewModel(SystemResetCommander));
            }

            // One MacrosViewPermission is shared by the menu item and every macro pane, and it
            // receives the KeyPermissionsChangedEvent from the event aggregator.
            var viewPermission = new MacrosViewPermission(User.UserLoginService, Data.KeyPermissions, Modularization.EventAggregator.GetEvent<KeyPermissionsChangedEvent>());
            Modularization.ViewModelLocator.Register(new MacrosMenuItem(Modularization.ModularView, viewPermission, Data.KeyPermissions, Modularization.DialogService));
            // The catalog stores a factory, so each Macros pane that opens gets a new view model
            // over the same cache, executer and view permission.
            Modularization.ContentPaneCatalog.Add("Macros", () => new MacroPane(new MacroPaneViewModel(Data.MatrixDataCache, MacroExecuter, viewPermission)));
        }

        /// <summary>
        /// Releases the commanders' subscriptions; the null-conditional calls cover the
        /// configuration in which the commanders were never created.
        /// </summary>
        public void Dispose()
        {
            SystemSilenceCommander?.Dispose();
            SystemResetCommander?.Dispose();
        }
    }

    /// <summary>
    /// Backs the macro pane. Ungrouped macros go to Macros and grouped ones to Groups; both lists
    /// are filled only by LoadCommand and emptied by CloseCommand.
    /// </summary>
    internal sealed class MacroPaneViewModel : BindableBase
    {
        public ObservableCollection<MacroViewModel> Macros { get; } = new ObservableCollection<MacroViewModel>();
        public ObservableCollection<MacroGroupViewModel> Groups { get; } = new ObservableCollection<MacroGroupViewModel>();

        public MacroPaneViewModel(IMatrixDataCache matrixDataCache, MacroExecuter macroExecuter, ViewPermission viewPermission)
        {
            MatrixDataCache = matrixDataCache;
            MacroExecuter = macroExecuter;
            ViewPermission = viewPermission;
            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
        }

        private IMatrixDataCache MatrixDataCache { get; }
        private MacroExecuter MacroExecuter { get; }
        public ViewPermission ViewPermission { get; }

        public ICommand LoadCommand { get; }
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Rebuilds both lists from the cache, and clearing first keeps repeated loads from
        /// duplicating entries. Example: A with an empty group, D with a null group, and C and B in
        /// group Fire give Macros [A, D] and Groups [Fire: B, C].
        /// </summary>
        private void Load()
        {
            Macros.Clear();
            Groups.Clear();

            // A group that is null, empty or only whitespace counts as ungrouped.
            MatrixDataCache.Macros
                .Where(m => string.IsNullOrWhiteSpace(m.Group))
                .OrderBy(m => m.Name)
                .ForEach(macro => Macros.Add(new MacroViewModel(macro, MacroExecuter)));

            // Groups are ordered by key, and each group's members are then fetched again from the
            // cache by exact key match and ordered by name.
            var macroGroups = MatrixDataCache.Macros
                .Where(m => !string.IsNullOrWhiteSpace(m.Group))
                .GroupBy(m => m.Group)
                .OrderBy(g => g.Key);

            foreach (var macroGroup in macroGroups)
            {
                var group = new MacroGroupViewModel(macroGroup.Key);

                MatrixDataCache.Macros
                    .Where(m => m.Group == macroGroup.Key)
                    .OrderBy(m => m.Name)
                    .ForEach(macro => group.Add(new MacroViewModel(macro, MacroExecuter)));

                Groups.Add(group);
            }
        }

        private void Close()
        {
            Macros.Clear();
            Groups.Clear();
        }
    }

    /// <summary>
    /// A named list of macros that reports changes to IsOpen; adding to or removing from the list
    /// raises no notification.
    /// </summary>
    internal sealed class MacroGroupViewModel : System.Collections.Generic.List<MacroViewModel>, System.ComponentModel.INotifyPropertyChanged
    {
        public MacroGroupViewModel(string name)
        {
            Name = name;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public string Name { get; }

        private bool _isOpen;
        public bool IsOpen
        {
            get => _isOpen;
            // Passes the change to the shared SetProperty helper, whose callback raises
            // PropertyChanged for IsOpen.
            set => BindableBaseExtensions.SetProperty(ref _isOpen, value, _ => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsOpen))), nameof(IsOpen));
        }
    }

    /// <summary>
    /// Exposes the macro's id and name through the NamedValue base, plus a command that runs this
    /// macro.
    /// </summary>
    internal sealed class MacroViewModel : NamedValue
    {
        public MacroViewModel(Macro model, MacroExecuter macroExecuter) : base(model.Id, model.Name)
        {
            Model = model;
            MacroExecuter = macroExecuter;
            // The lambda captures the model, so the command always runs the macro this item was
            // built from.
            ExecuteMacroCommand = new DelegateCommand(() => MacroExecuter.Execute(Model));
        }

        private Macro Model { get; }
        private MacroExecuter MacroExecuter { get; }

        public ICommand ExecuteMacroCommand { get; }
    }
}
