/*
 * Shows modal UI for the workstation: yes/no and informational message boxes, a text input window,
 * and save and open file pickers. Each method blocks until its dialog closes and turns a cancelled
 * or dismissed dialog into false or null, so a caller needs only one check.
 */
namespace Matrix.Workstation
{
    using System.Windows;
    using Matrix.Common;
    using Matrix.Common.Ui.Views;
    using Matrix.Common.Ui.ViewModels;
    using Microsoft.Win32;

    internal sealed class DialogService : IDialogService, IPromptDialog, ITextInputDialog, IMessageDialog, IFileDialog
    {
        public bool OpenPrompt(string message, string caption = "")
        {
            // An empty caption falls back to a translated default title, and OpenMessage uses the
            // same fallback.
            caption = caption.DefaultIfEmpty(Matrix.Common.TranslatorExtensions.Translate("Workstation", 1955));
            // Any result other than Yes counts as a refusal, including closing the box.
            return Common.Ui.Views.MessageBox.Show(message, caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        public void OpenMessage(string message, string caption = "")
        {
            caption = caption.DefaultIfEmpty(Matrix.Common.TranslatorExtensions.Translate("Workstation", 1955));
            Common.Ui.Views.MessageBox.Show(message, caption);
        }

        public string OpenTextInputPrompt(string title, string prompt, string hintText, string defaultValue,
            int maxLength, bool allowEmptyValue = false)
        {
            var vm = new TextInputViewModel(title, prompt, maxLength, hintText, defaultValue, true, 429)
            {
                AllowEmptyValue = allowEmptyValue
            };

            TextInputWindow window = new TextInputWindow(vm);
            window.ShowDialog();

            // Returns null when the window closes without saving, so a caller can tell a cancel
            // apart from an empty string accepted through allowEmptyValue.
            return vm.IsSaved
                ? vm.Text
                : null;
        }

        public string GetWriteFile(string defaultPath, string fileName, bool overwritePrompt)
        {
            var dialog = new SaveFileDialog
            {
                InitialDirectory = defaultPath,
                FileName = fileName,
                OverwritePrompt = overwritePrompt
            };

            // ShowDialog returns a nullable bool, and both false and null give a null path.
            return dialog.ShowDialog() == true
                ? dialog.FileName
                : null;
        }

        public string GetReadFile(string defaultPath, bool checkFileExists, string filter = null)
        {
            // A null filter is turned into an empty string before it is assigned to the dialog.
            var dialog = new OpenFileDialog()
            {
                InitialDirectory = defaultPath,
                CheckFileExists = checkFileExists,
                Filter = filter ?? string.Empty
            };

            return dialog.ShowDialog() == true
                ? dialog.FileName
                : null;
        }
    }
}
