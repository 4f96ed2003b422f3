namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Presents the user with a prompt dialog.
    /// </summary>
    internal interface IPromptDialog : IMessageDialog
    {
        /// <summary>
        /// Opens a dialog with yes, no, cancel buttons.
        /// </summary>
        /// <param name="message">The dialog's message.</param>
        /// <param name="caption">The dialog's caption.</param>
        /// <param name="default">Which button to use as default. If null, cancel is the default.</param>
        /// <returns>The pressed button.</returns>
        bool? YesNoCancel(string message, string caption, bool? @default = false);

        /// <summary>
        /// Opens a dialog with yes, no buttons.
        /// </summary>
        /// <param name="message">The dialog's message.</param>
        /// <param name="caption">The dialog's caption.</param>
        /// <param name="default">Which button is default.</param>
        /// <returns>The pressed button.</returns>
        bool YesNo(string message, string caption = "", bool @default = false);

        /// <summary>
        /// Opens a dialog with ok, cancel buttons.
        /// </summary>
        /// <param name="message">The dialog's message.</param>
        /// <param name="caption">The dialog's caption.</param>
        /// <param name="default">Which button is default.</param>
        /// <returns>The pressed button.</returns>
        bool OkCancel(string message, string caption = "", bool @default = false);
    }
}
