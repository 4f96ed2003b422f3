namespace Matrix.Workstation.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using Matrix.Common;
    using Matrix.Common.Db;
    using Matrix.Workstation.ViewModels;
    using Prism.Mvvm;

    /// <summary>
    /// Monitoring Profiles Pane ViewModel
    /// </summary>
    internal sealed class MonitoringProfilesPaneViewModel : BindableBase
    {
        /// <summary>
        /// Backing field for the current profile
        /// </summary>
        private MonitoringProfileViewModel _currentProfile;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitoringProfilesPaneViewModel"/> class.
        /// </summary>
        /// <param name="userMonitoringProfileService">The user monitoring profile service.</param>
        /// <param name="viewPermission">The user view permissions related to monitoring profiles.</param>
        /// <param name="data">The data module.</param>
        /// <param name="dialogService">The dialog service.</param>
        public MonitoringProfilesPaneViewModel(UserMonitoringProfileService userMonitoringProfileService, ViewPermission viewPermission, DataModule data, IDialogService dialogService)
        {
            this.UserMonitoringProfileService = userMonitoringProfileService;
            this.ViewPermission = viewPermission;
            this.Data = data;
            this.DialogService = dialogService;
            this.LoadCommand = new DelegateCommand(this.Load);
            this.CloseCommand = new DelegateCommand(this.Close);
        }

        /// <summary>
        /// Gets the user monitoring profile service.
        /// </summary>
        /// <value>
        /// The user monitoring profile service..
        /// </value>
        private UserMonitoringProfileService UserMonitoringProfileService { get; }

        /// <summary>
        /// Gets the data module.
        /// </summary>
        /// <value>
        /// The data module.
        /// </value>
        private DataModule Data { get; }

        /// <summary>
        /// Gets the dialog service.
        /// </summary>
        /// <value>
        /// The dialog service.
        /// </value>
        private IDialogService DialogService { get; }

        /// <summary>
        /// Gets the user view permissions related to monitoring profiles.
        /// </summary>
        /// <value>
        /// The view permissions.
        /// </value>
        public ViewPermission ViewPermission { get; }

        /// <summary>
        /// Gets the monitoring profiles.
        /// </summary>
        /// <value>
        /// The monitoring profiles.
        /// </value>
        public ObservableCollection<MonitoringProfileViewModel> Profiles { get; } = new ObservableCollection<MonitoringProfileViewModel>();

        /// <summary>
        /// Gets the monitored networks.
        /// </summary>
        /// <value>
        /// The monitored networks.
        /// </value>
        public ObservableCollection<MonitoredNetworkViewModel> Networks { get; } = new ObservableCollection<MonitoredNetworkViewModel>();

        /// <summary>
        /// Gets the monitored status classes.
        /// </summary>
        /// <value>
        /// The monitored status classes.
        /// </value>
        public ObservableCollection<MonitoredStatusClassViewModel> StatusClasses { get; } = new ObservableCollection<MonitoredStatusClassViewModel>();

        /// <summary>
        /// Gets or sets the current profile.
        /// </summary>
        /// <value>
        /// The current profile.
        /// </value>
        public MonitoringProfileViewModel CurrentProfile
        {
            get => this._currentProfile;
            set
            {
                // Runs only when the selection actually changes and is not null. Clearing the
                // selection in Close leaves the previous check states on the status and network
                // rows.
                if (this.SetProperty(ref this._currentProfile, value) && this._currentProfile != null)
                {
                    // Each status class shows three states: false when none of its statuses is
                    // monitored, true when all are, and null (indeterminate) when only some are.
                    foreach (MonitoredStatusClassViewModel statusClass in this.StatusClasses)
                    {
                        // Each status gets its flag from the profile before the class state is
                        // worked out, because the class state is read back from those flags.
                        statusClass.Statuses.ForEach(status => status.IsMonitored = this._currentProfile.IsIncluded(status.Id));
                        statusClass.IsMonitored = false;
                        // With statuses A, B and C of which only B is included, Any is true and
                        // All is false, so the class ends up null.
                        if (statusClass.Statuses.Any(n => n.IsMonitored))
                        {
                            // A class with no statuses fails Any and stays false. It is never null
                            // and never true.
                            statusClass.IsMonitored = statusClass.Statuses.All(s => s.IsMonitored) ? true : new bool?();
                        }
                    }

                    foreach (MonitoredNetworkViewModel network in this.Networks)
                    {
                        // A node is matched on the network Id (its Address) together with the
                        // node's Name, which holds the node address. Both must line up with what
                        // the profile stores.
                        network.Nodes.ForEach(node => node.IsMonitored = this._currentProfile.IsIncluded(network.Id, node.Name));
                        network.IsMonitored = false;
                        // Uses the same three-state rule as the status classes. A network with no
                        // nodes stays false.
                        if (network.Nodes.Any(n => n.IsMonitored))
                        {
                            network.IsMonitored = network.Nodes.All(n => n.IsMonitored) ? true : new bool?();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the load command.
        /// </summary>
        /// <value>
        /// The load command.
        /// </value>
        public ICommand LoadCommand { get; }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        /// <value>
        /// The close command.
        /// </value>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Loads the view data.
        /// </summary>
        private void Load()
        {
            //// Load the monitoring profiles
            this.Profiles.Clear();
            // Profiles are listed by name. The per-profile view models share this pane's service,
            // data module and dialog service.
            this.UserMonitoringProfileService.GetMonitoringProfiles()
                .OrderBy(profile => profile.Name)
                .Select(profile => new MonitoringProfileViewModel(profile, this.UserMonitoringProfileService, this.Data, this.DialogService))
                .ForEach(this.Profiles.Add);

            //// Load the status classes
            this.StatusClasses.Clear();
            this.UserMonitoringProfileService.GetMonitoredStatusClasses()
                .Select(statusClass => new MonitoredStatusClassViewModel(statusClass))
                .ForEach(this.StatusClasses.Add);

            //// Load the networks
            this.Networks.Clear();
            // Networks and status classes must be filled before CurrentProfile is set below. Its
            // setter only touches rows that already exist, so new rows would otherwise keep their
            // default monitored state.
            this.UserMonitoringProfileService.GetMonitoredNetworks()
                .Select(n => new MonitoredNetworkViewModel(n))
                .ForEach(this.Networks.Add);

            //// Make the current profile the last saved one or the first one available
            this.CurrentProfile = this.Profiles.FirstOrDefault(mp => mp.Id == this.UserMonitoringProfileService.ActiveMonitoringProfile)
                ?? this.Profiles.FirstOrDefault();
        }

        /// <summary>
        /// Closes the view.
        /// </summary>
        private void Close()
        {
            this.Profiles.Clear();
            this.Networks.Clear();
            this.StatusClasses.Clear();
            // Setting null skips the refresh in the setter but still raises the property change,
            // so bindings see an empty selection.
            this.CurrentProfile = null;
        }
    }
}
