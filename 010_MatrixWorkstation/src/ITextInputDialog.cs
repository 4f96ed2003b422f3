/*
 * Prompts for a text value given a title, a hint, a default and a maximum length. allowEmptyValue
 * defaults to false.
 */
namespace Matrix.Workstation
{
    internal interface ITextInputDialog
    {
        string OpenTextInputPrompt(string title, string prompt, string hintText, string defaultValue, int maxLength,
            bool allowEmptyValue = false);
    }
}
