namespace Matrix.Workstation
{
    /// <summary>
    /// The workstation's modal dialogs: prompts, messages, text input and file selection.
    /// </summary>
    internal interface IDialogService : IPromptDialog, ITextInputDialog, IMessageDialog, IFileDialog
    {
    }
}
