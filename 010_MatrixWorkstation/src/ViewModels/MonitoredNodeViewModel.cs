namespace Matrix.Workstation.ViewModels
{
    using Matrix.Common;
    using Prism.Mvvm;

    /// <summary>
    /// Monitored Node ViewModel
    /// </summary>
    /// <seealso cref="Prism.Mvvm.BindableBase" />
    internal sealed class MonitoredNodeViewModel : BindableBase
    {
        /// <summary>
        /// Backing field for IsMonitored
        /// </summary>
        private bool _isMonitored = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitoredNodeViewModel"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        public MonitoredNodeViewModel(INode node)
        {
            // Name holds the node address, not a description. The profile lookup matches nodes on
            // this value.
            this.Name = node.Address;
        }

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
            // Starts true. The pane overwrites it from the current profile whenever the selection
            // changes.
            get => this._isMonitored;
            set => this.SetProperty(ref this._isMonitored, value);
        }
    }
}
