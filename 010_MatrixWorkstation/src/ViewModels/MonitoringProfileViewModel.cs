namespace Matrix.Workstation.ViewModels
{
    using System.Windows.Input;
    using Matrix.Common;

    /// <summary>
    /// Monitoring Profile ViewModel
    /// </summary>
    /// <seealso cref="Matrix.Workstation.ViewModels.NamedValue" />
    internal sealed class MonitoringProfileViewModel : NamedValue
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonitoringProfileViewModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="userMonitoringProfileService">The user monitoring profile service.</param>
        /// <param name="data">The data module.</param>
        /// <param name="dialogService">The dialog service.</param>
        public MonitoringProfileViewModel(MonitoringProfile model, UserMonitoringProfileService userMonitoringProfileService, DataModule data, IDialogService dialogService)
            : base(model.Id, model.Name)
        {
            this.Model = model;
            this.Data = data;
            this.DialogService = dialogService;
            this.UserMonitoringProfileService = userMonitoringProfileService;
            this.ActivateCommand = new DelegateCommand(this.ActivateMonitoringProfile);
        }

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
        /// Activates the monitoring profile.
        /// </summary>
        private void ActivateMonitoringProfile()
        {
            // While test monitoring is active the operator is shown a message and the active
            // profile is left unchanged.
            if (this.Data.MatrixDataCache.IsTestMonitoringActive)
            {
                this.DialogService.OpenMessage(MLStrings.ProhibitProfileSwitchingErrorMsg, MLStrings.ProfileActivationTitle);
                return;
            }

            // Only activates the profile through the service. The pane's CurrentProfile is not
            // changed here.
            this.UserMonitoringProfileService.Monitor(this.Id);
        }

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        private MonitoringProfile Model { get; }

        /// <summary>
        /// Gets the user monitoring profile service.
        /// </summary>
        /// <value>
        /// The user monitoring profile service.
        /// </value>
        private UserMonitoringProfileService UserMonitoringProfileService { get; }

        /// <summary>
        /// Gets the activate command.
        /// </summary>
        /// <value>
        /// The activate command.
        /// </value>
        public ICommand ActivateCommand { get; }

        /// <summary>
        /// Determines whether a node is monitored.
        /// </summary>
        /// <param name="network">The network.</param>
        /// <param name="node">The node.</param>
        /// <returns>
        ///   <c>true</c> if the node is monitored otherwise, <c>false</c>.
        /// </returns>
        public bool IsIncluded(int network, string node)
        {
            // Network is matched by address and node by its address string, as supplied by
            // MonitoredNetworkViewModel and MonitoredNodeViewModel.
            return this.Model.IsIncluded(network, node);
        }

        /// <summary>
        /// Determines whether a status is monitored.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns>
        ///   <c>true</c> if the status is monitored otherwise, <c>false</c>.
        /// </returns>
        public bool IsIncluded(int status)
        {
            return this.Model.IsIncluded(status);
        }
    }
}
