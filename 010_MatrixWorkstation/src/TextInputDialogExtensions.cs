namespace Matrix.Workstation
{
    /// <summary>
    /// The text input prompt with the usual arguments left out.
    /// </summary>
    internal static class TextInputDialogExtensions
    {
        /// <summary>No hint, no text to start with and no length limit; an empty value is refused.</summary>
        public static string OpenTextInputPrompt(this ITextInputDialog dialog, string title, string prompt)
        {
            return dialog.OpenTextInputPrompt(title, prompt, string.Empty, string.Empty, 0);
        }
    }
}
