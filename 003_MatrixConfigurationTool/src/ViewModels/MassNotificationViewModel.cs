namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Represents a MassNotification enum in a way that can be presented to the user.
    /// </summary>
    internal sealed class MassNotificationViewModel : NamedValueViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MassNotificationViewModel"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="name">The name.</param>
        public MassNotificationViewModel(int value, string name)
            : base(value, name)
        {
        }
    }
}
