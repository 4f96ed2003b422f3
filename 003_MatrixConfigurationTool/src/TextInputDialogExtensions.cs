namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// The text input prompt with the usual arguments left out.
    /// </summary>
    internal static class TextInputDialogExtensions
    {
        /// <summary>
        /// No hint and no text to start with; a maxLength of 0 sets no limit, and an empty value is
        /// refused.
        /// </summary>
        public static string OpenTextInputPrompt(this ITextInputDialog dialog, string title, string prompt, string hintText = "", string defaultValue = "", int maxLength = 0)
        {
            return dialog.OpenTextInputPrompt(title, prompt, hintText, defaultValue, maxLength, false);
        }
    }
}
