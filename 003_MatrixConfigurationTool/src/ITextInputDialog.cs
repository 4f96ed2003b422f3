namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Service that opens simple single-line string entry dialogs.
    /// </summary>
    internal interface ITextInputDialog
    {
        /// <summary>
        /// Opens a single-line string entry dialog, which allows the user to input a text string.
        /// </summary>
        /// <param name="title">The dialog's title.</param>
        /// <param name="prompt">Message which prompts the user to enter a value.</param>
        /// <param name="hintText">Light text in the box which hints about the value.</param>
        /// <param name="defaultValue">Value to show in the box.</param>
        /// <param name="maxLength">Maximum length of the input string.</param>
        /// <param name="allowEmptyValue">Value showing of whether an empty value is ok.</param>
        /// <returns>The entered string (or null if cancel was pressed).</returns>
        string OpenTextInputPrompt(string title, string prompt, string hintText, string defaultValue, int maxLength, bool allowEmptyValue = false);
    }
}
