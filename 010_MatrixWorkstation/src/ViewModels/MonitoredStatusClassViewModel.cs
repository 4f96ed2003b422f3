namespace Matrix.Workstation.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Media;
    using Matrix.Common;
    using Matrix.Common.Db;
    using Prism.Mvvm;

    /// <summary>
    /// Monitored Status Class ViewModel
    /// </summary>
    /// <seealso cref="Prism.Mvvm.BindableBase" />
    internal sealed class MonitoredStatusClassViewModel : BindableBase
    {
        /// <summary>
        /// Backing field for IsMonitored
        /// </summary>
        private bool? _isMonitored;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitoredStatusClassViewModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        public MonitoredStatusClassViewModel(StatusClass model)
        {
            // Starts true to match the per-status default, before any profile is applied.
            this._isMonitored = true;
            this.Name = model.Name;
            this.Statuses = new ObservableCollection<MonitoredStatusViewModel>();
            this.Color = model.Color.ToColor();
            // Internal statuses are left out, so they never appear and never count toward the
            // class's all, none or partial state.
            model.Statuses.Where(s => !s.Id.In(Status.InternalStatuses))
                .Select(s => new MonitoredStatusViewModel(s))
                .OrderBy(s => s.Name)
                .ForEach(this.Statuses.Add);
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <value>
        /// The color.
        /// </value>
        public Color Color { get; }

        /// <summary>
        /// Gets the monitored statuses.
        /// </summary>
        public ObservableCollection<MonitoredStatusViewModel> Statuses { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is monitored.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is monitored; otherwise, <c>false</c>.
        /// </value>
        public bool? IsMonitored
        {
            get => this._isMonitored;
            set => this.SetProperty(ref this._isMonitored, value);
        }
    }
}
