/*
 * Shows a message to the user, and the caption defaults to an empty string.
 */
namespace Matrix.Workstation
{
    internal interface IMessageDialog
    {
        void OpenMessage(string message, string caption = "");
    }
}
