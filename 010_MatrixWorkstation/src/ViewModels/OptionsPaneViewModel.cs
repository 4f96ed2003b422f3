/*
 * Hosts the options pages. LoadCommand builds the group list, adding some groups only for matching
 * key permissions, and selects the first one. Switching CurrentOptions offers to save the outgoing
 * group's changes and then loads the incoming group. SaveCommand is enabled only while the current
 * group has changes, and the HasChanges notifications it listens to keep that state current.
 * ClosingCommand gives a last chance to save, and CloseCommand drops the groups.
 */
using Infragistics.Windows.DockManager;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Client;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Mail;
using System.Runtime;
using System.Windows;
using System.Windows.Input;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class OptionsPaneViewModel : BindableBase
    {
        public ObservableCollection<OptionsGroupViewModel> Groups { get; }
            = new ObservableCollection<OptionsGroupViewModel>();
        private OptionsGroupViewModel _currentOptions;

        public OptionsPaneViewModel(
            IDialogService dialogService,
            IMatrixDataCache matrixDataCache,
            SystemConfiguration systemConfiguration,
            IClientController client,
            WorkstationData workstationData,
            PCHealth pcHealth,
            KeyPermissions keyPermissions,
            OptionsViewPermission viewPermission)
        {
            DialogService = dialogService;
            MatrixDataCache = matrixDataCache;
            SystemConfiguration = systemConfiguration;
            Client = client;
            WorkstationData = workstationData;
            PCHealth = pcHealth;
            KeyPermissions = keyPermissions;
            ViewPermission = viewPermission;

            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
            ClosingCommand = new DelegateCancelCommand(Closing);
            // The can-execute check runs again only when RaiseCanExecuteChanged is called, from
            // the CurrentOptions setter and from the HasChanges handler.
            SaveCommand = new DelegateCommand(Save, () => CurrentOptions?.HasChanges ?? false);
        }

        private void Load()
        {
            // The general group is added unconditionally, so Groups[0] below always exists and is
            // that group.
            Groups.Add(new GeneralOptionsGroupViewModel(DialogService, SystemConfiguration, Client, WorkstationData, KeyPermissions, PCHealth));
            Groups.Add(new UserFeatureOptionsGroupViewModel(DialogService, MatrixDataCache, WorkstationData, KeyPermissions));
            Groups.Add(new PrinterOptionsGroupViewModel(DialogService, MatrixDataCache, WorkstationData));
            // The pager group appears only with the send-pages key and is disabled without the
            // text-page key. The email group is always added but is disabled without the email
            // key.
            if (KeyPermissions.CanSendTextPages)
            {
                Groups.Add(new PagerOptionsGroupViewModel(DialogService, MatrixDataCache, WorkstationData) { IsEnabled = KeyPermissions.CanTextPage });
            }

            Groups.Add(new EmailOptionsGroupViewModel(DialogService, MatrixDataCache, WorkstationData, KeyPermissions) { IsEnabled = KeyPermissions.CanEmail });
            Groups.Add(new OutputFormatOptionsGroupViewModel(DialogService, MatrixDataCache, WorkstationData));
            if (KeyPermissions.CanSmokeControl)
            {
                Groups.Add(new SmokeControlOptionsGroupViewModel(DialogService, MatrixDataCache, WorkstationData));
                Groups.Add(new SCSKeyControlConfigurationViewModel(DialogService, MatrixDataCache, WorkstationData));
            }
            if (KeyPermissions.CanAutomaticPrint)
            {
                Groups.Add(new AutomaticPrintingOptionsGroupViewModel(DialogService, MatrixDataCache, WorkstationData));
            }

            // Goes through the setter, which subscribes to the group and calls its Load.
            CurrentOptions = Groups[0];
        }

        private IDialogService DialogService { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private SystemConfiguration SystemConfiguration { get; }
        private IClientController Client { get; }
        private WorkstationData WorkstationData { get; }
        private KeyPermissions KeyPermissions { get; }
        private PCHealth PCHealth { get; }
        public OptionsViewPermission ViewPermission { get; }
        public ICommand LoadCommand { get; }
        public DelegateCommand SaveCommand { get; }
        public ICommand CloseCommand { get; }
        public ICancelCommand ClosingCommand { get; }

        public OptionsGroupViewModel CurrentOptions
        {
            get => _currentOptions;
            set
            {
                // Reselecting the same group does nothing, so its edits are neither saved nor
                // reloaded.
                if (!ReferenceEquals(_currentOptions, value))
                {
                    if (_currentOptions != null)
                    {
                        // Declining the prompt leaves the edits in the outgoing group. They are
                        // discarded when that group is selected again, because selection calls
                        // Load.
                        if (_currentOptions.HasChanges && CurrentOptions.RequestSaveChanges())
                        {
                            if (!_currentOptions.Save())
                            {
                                // A failed save keeps the old group selected. The notification
                                // waits until the UI is idle, so a bound selector that already
                                // moved is reset to the unchanged value. The return comes before
                                // unsubscribing, so the old group keeps its handler.
                                Application.Current.InvokeUiIdle(() => RaisePropertyChanged(nameof(CurrentOptions)));
                                return;
                            }
                        }
                        _currentOptions.PropertyChanged -= OnOptionGroupPropertyChanged;
                    }
                    if (value != null)
                    {
                        value.PropertyChanged += OnOptionGroupPropertyChanged;
                        // Subscribing before Load means the HasChanges reset inside Load reaches
                        // the handler.
                        value.Load();
                    }
                    SetProperty(ref _currentOptions, value);
                    SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private void OnOptionGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CurrentOptions.HasChanges))
            {
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        private void Save()
        {
            CurrentOptions?.Save();
        }

        private void Close()
        {
            // Assigns the field directly, skipping the setter's save prompt and handler removal.
            _currentOptions = null;
            Groups.Clear();
        }

        private bool Closing(bool canCancel)
        {
            // Only a cancellable close with pending changes prompts; every other case returns
            // true.
            if (canCancel && CurrentOptions != null && CurrentOptions.HasChanges)
            {
                // Declining reloads the group to discard its edits and lets the method return
                // true. Accepting returns the result of Save instead.
                if (!CurrentOptions.RequestSaveChanges())
                {
                    CurrentOptions.Load();
                }
                else
                {
                    return CurrentOptions.Save();
                }
            }

            return true;
        }
    }
}
