/*
 * Opens a prompt with a message and an optional caption and returns a boolean result.
 */
namespace Matrix.Workstation
{
    internal interface IPromptDialog
    {
        bool OpenPrompt(string message, string caption = "");
    }
}
