namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Represents a node operational mode in a way that can be presented to the user.
    /// </summary>
    internal sealed class SystemModeViewModel : NamedValueViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemModeViewModel"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="name">The name.</param>
        public SystemModeViewModel(int value, string name)
            : base(value, name)
        {
        }
    }
}
