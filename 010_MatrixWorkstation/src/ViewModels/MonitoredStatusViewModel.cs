namespace Matrix.Workstation.ViewModels
{
    using Matrix.Common;
    using Matrix.Common.Db;
    using Prism.Mvvm;

    /// <summary>
    /// Monitored Status ViewModel
    /// </summary>
    /// <seealso cref="Prism.Mvvm.BindableBase" />
    internal sealed class MonitoredStatusViewModel : BindableBase
    {
        /// <summary>
        /// Backing field for IsMonitored
        /// </summary>
        private bool _isMonitored = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitoredStatusViewModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        public MonitoredStatusViewModel(Status model)
        {
            // Id is the key passed to the profile's IsIncluded(int). Name is display text only.
            this.Id = model.Id;
            // The display name is the translated off-normal name, which is also the key the status
            // class uses to sort its statuses.
            this.Name = model.OffNormalName.Translate(model.NumOffNormal);
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public int Id { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is monitored.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is monitored. otherwise, <c>false</c>.
        /// </value>
        public bool IsMonitored
        {
            // Defaults to true until a profile is applied. Each status is a plain two-state flag,
            // while its class can be indeterminate.
            get => this._isMonitored;
            set => this.SetProperty(ref this._isMonitored, value);
        }
    }
}
