namespace Matrix.Workstation.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using Prism.Mvvm;

    /// <summary>
    /// System Explorer Object ViewModel
    /// </summary>
    /// <seealso cref="Prism.Mvvm.BindableBase" />
    /// <seealso cref="System.IComparable{Matrix.Workstation.ViewModels.SystemExplorerObjectViewModel}" />
    internal abstract class SystemExplorerObjectViewModel : BindableBase, IComparable<SystemExplorerObjectViewModel>
    {
        /// <summary>
        /// Backing field for IsSelected
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// Backing field for IsExpanded
        /// </summary>
        private bool _isExpanded;

        /// <summary>
        /// Backing field for Name
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// Gets the children of this object view model.
        /// </summary>
        /// <value>
        /// The children.
        /// </value>
        public ObservableCollection<SystemExplorerObjectViewModel> Children { get; } = new ObservableCollection<SystemExplorerObjectViewModel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemExplorerObjectViewModel"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        protected SystemExplorerObjectViewModel(string name)
        {
            this._name = name;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get => this._name;
            // The arguments are reversed, so this setter never changes the name. Name stays
            // whatever was passed to the constructor.
            set => this.SetProperty(ref value, this._name);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get => this._isSelected;
            set
            {
                // Load runs each time the node becomes selected, not on deselection. Overrides
                // decide whether to reload or cache.
                if (this.SetProperty(ref this._isSelected, value) && value)
                {
                    this.Load();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpanded
        {
            get => this._isExpanded;
            set => this.SetProperty(ref this._isExpanded, value);
        }

        /// <summary>
        /// Loads this instance.
        /// </summary>
        protected virtual void Load()
        {
        }

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>A signed number indicating the relative values of this instance and value.
        /// <para>Less than zero- This instance precedes <param>other</param> in the sort order.</para>
        /// <para>Zero - This instance occurs in the same position in the sort order as <param>other</param>.</para>
        /// <para>Greater than Zero - This instance follows <param>other</param> in the sort order.</para>
        /// </returns>
        public int CompareTo(SystemExplorerObjectViewModel other)
        {
            // Ordinal and case-sensitive, so "b" sorts after "Z". This differs from the default
            // culture order used by the OrderBy calls in the pane.
            return string.Compare(this.Name, other.Name, StringComparison.Ordinal);
        }
    }
}
