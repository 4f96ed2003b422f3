namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Represents a LoggedOutMonitoringProfile in a way that can be presented to the user.
    /// </summary>
    internal sealed class LoggedOutMonitoringProfileViewModel : NamedValueViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoggedOutMonitoringProfileViewModel"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="name">The name.</param>
        public LoggedOutMonitoringProfileViewModel(int value, string name)
            : base(value, name)
        {
        }
    }
}
