namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Opens a message dialog.
    /// </summary>
    internal interface IMessageDialog
    {
        /// <summary>
        /// Opens a message dialog.
        /// </summary>
        /// <param name="message">Message to show.</param>
        /// <param name="caption">Title of the message box. Can be null or empty.</param>
        void OpenMessage(string message, string caption = "");
    }
}
