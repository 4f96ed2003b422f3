/*
 * Menu item that asks the user for free text and writes it to history as a plain SystemLogger
 * entry.
 */
using Matrix.Common;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.History
{
    internal sealed class HistoryEntryCommand : MenuItemViewModel
    {
        public HistoryEntryCommand(ITextInputDialog textInputDialog, SystemLogger systemLogger)
            : base("_Add History Entry...".TranslateUi(10002))
        {
            this.TextInputDialog = textInputDialog;
            this.SystemLogger = systemLogger;
        }

        private ITextInputDialog TextInputDialog { get; }

        private SystemLogger SystemLogger { get; }

        protected override void Execute()
        {
            var input = this.TextInputDialog.OpenTextInputPrompt("Add History Entry".Translate(10001), "Enter Text:".Translate(10003));
            // IsNullOrWhiteSpace also covers a null result, so an empty or blank entry is never
            // logged.
            if (!string.IsNullOrWhiteSpace(input))
            {
                this.SystemLogger.Log(input);
            }
        }
    }
}
