namespace Matrix.Workstation.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using Matrix.Common;
    using Prism.Mvvm;

    /// <summary>
    /// Monitored Network ViewModel
    /// </summary>
    /// <seealso cref="BindableBase" />
    internal sealed class MonitoredNetworkViewModel : BindableBase
    {
        /// <summary>
        /// Backing field for IsMonitored
        /// </summary>
        private bool? _isMonitored = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitoredNetworkViewModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        public MonitoredNetworkViewModel(INetwork model)
        {
            // Nodes are built once here, ordered by address. The pane reuses these rows across
            // profile changes and only updates their flags.
            this.Model = model;
            foreach (INode n in model.Nodes.OrderBy(n => n.Address))
            {
                this.Nodes.Add(new MonitoredNodeViewModel(n));
            }
        }

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        private INetwork Model { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name => this.Model.Name;

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public int Id => this.Model.Address;

        /// <summary>
        /// Gets the nodes.
        /// </summary>
        /// <value>
        /// The nodes.
        /// </value>
        public ObservableCollection<MonitoredNodeViewModel> Nodes { get; } = new ObservableCollection<MonitoredNodeViewModel>();

        /// <summary>
        /// Gets or sets a value indicating whether this instance is monitored.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is monitored; otherwise, <c>false</c>.
        /// </value>
        public bool? IsMonitored
        {
            // Nullable so the tree can show indeterminate when only some nodes are monitored. A
            // network with no nodes reads false once a profile is applied, and true before any is
            // applied.
            get => this._isMonitored;
            set => this.SetProperty(ref this._isMonitored, value);
        }
    }
}
