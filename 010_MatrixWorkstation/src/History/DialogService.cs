/*
 * Gathers the modal dialogs used by the history screens into one stateless class. Each method
 * builds a window or a file dialog, blocks in ShowDialog until the user closes it, and then reads
 * the result. Methods that return a path, a selection, a filter or a name give null when the user
 * cancels. They detect a cancel either from the dialog result or from the view model's IsSaved
 * flag. Captions come from TranslatorExtensions, which takes a fallback text and a numeric key.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Ui.ViewModels;
using Matrix.Common.Ui.Views;
using Matrix.Workstation.History.ViewModels;
using Matrix.Workstation.History.Views;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace Matrix.Workstation.History
{
    internal sealed class DialogService
    {
        public bool Prompt(string caption, string prompt)
        {
            return Matrix.Common.Ui.Views.MessageBox.Show(prompt, caption, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        public void ShowError(string caption, string message)
        {
            Matrix.Common.Ui.Views.MessageBox.Show(message, caption, MessageBoxButton.OK);
        }

        public string GetDatabaseFilePath(IMatrixFileSystem fileSystem)
        {
            // The dialog starts in the folder of the workstation database. GetDirectoryName can
            // return null, for example for a root path, so the ?? keeps InitialDirectory non-null.
            // The filter accepts both .mdb and .his files.
            var dialog = new OpenFileDialog
            {
                DefaultExt = "mdb",
                FileName = "History", 
                Filter = TranslatorExtensions.Translate("History Database", 216) + "|*.mdb;*.his",
                InitialDirectory = Path.GetDirectoryName(fileSystem.LiveData.WorkstationDbFile) ?? string.Empty,
                Title = TranslatorExtensions.Translate("Select Database", 6406)
            };

            // Reopens the dialog after each incompatible file. The loop ends only when a file
            // passes validation, giving its path, or when the user cancels, giving null.
            while (dialog.ShowDialog() == true)
            {
                if (HistoryDbValidator.Validate(dialog.FileName))
                {
                    return dialog.FileName;
                }

                ShowError(TranslatorExtensions.Translate("History", 2181), TranslatorExtensions.Translate("Database Incompatible", 7468));
            }

            return null;
        }

        public string GetCsvFilePath()
        {
            var dialog = new SaveFileDialog
            {
                Filter = $"{TranslatorExtensions.Translate("Comma Delimited", 9878)} (.csv) |*.csv"
            };

            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as a cancel.
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public void ShowProgress(Action<IProgressReporter> action, string title)
        {
            ProgressWindow.ShowDialog(title, action, false);
        }

        public IEnumerable<string> SelectVisibleColumns(IEnumerable<ColumnViewModel> columns)
        {
            var model = new HistoryColumnsWindowViewModel(columns);
            var window = new HistoryColumnsWindow(model);
            window.ShowDialog();
            // Returns a lazy LINQ query of the Ids of the columns still marked visible. It is
            // evaluated only when the caller enumerates it.
            return model.IsSaved 
                ? model.Columns.Where(c => c.IsVisible).Select(c => c.Id)
                : null;
        }

        public object GetFilterValue(string fieldName, object defaultValue)
        {
            object value = null;
            var prompt = TranslatorExtensions.Translate("Enter a filter", 9880);
            // A default that is not an int becomes 0. This value is only used in the integer
            // branch below.
            var defaultIntValue = defaultValue as int? ?? 0;

            // The runtime type of the default picks the editor. An int opens the integer input.
            // Anything else, including null, opens a text box of up to 255 characters prefilled
            // with the default's ToString.
            if (defaultValue is int)
            {
                var model = new IntegerInputWindowViewModel(defaultIntValue, fieldName, prompt);
                var window = new IntegerInputWindow(model);
                window.ShowDialog();
                if (model.IsSaved)
                {
                    value = model.Value;
                }
            }
            else
            {
                var model = new TextInputViewModel(fieldName, prompt, 255, null, defaultValue != null ? defaultValue.ToString() : null, true, 429);
                var window = new TextInputWindow(model);
                window.ShowDialog();
                if (model.IsSaved)
                {
                    value = model.Text;
                }
            }

            // Holds a boxed int or a string when the user saves, and null when the user cancels.
            return value;
        }

        /// <summary>
        /// Nothing is returned, so any result can only come back through the view model the caller
        /// passed in.
        /// </summary>
        public void ConfigurePrinter(PrintOptionsViewModel viewModel)
        {
            var window = new PrintOptionsWindow(viewModel);
            window.ShowDialog();
        }

        public void PreviewPrint(IDocumentPaginatorSource document)
        {
            new PrintPreviewWindow(document).ShowDialog();
        }

        public string EditQueryName(string prompt, string queryName = null)
        {
            // The query name is limited to 50 characters and is prefilled with queryName when one
            // is given.
            var textInputViewModel = new TextInputViewModel(TranslatorExtensions.Translate("History", 2181), prompt, 50, string.Empty, queryName, true, 429);
            var window = new TextInputWindow(textInputViewModel);
            window.ShowDialog();
            return textInputViewModel.IsSaved ? textInputViewModel.Text : null;
        }

        public IEnumerable<string> GetStatusClassFilter(IEnumerable<StatusClass> statusClasses)
        {
            var vm = new HistoryStatusClassesWindowViewModel(statusClasses);
            new HistoryStatusClassesWindow(vm).ShowDialog();
            // Names of the status classes the user left checked, or null on cancel.
            return vm.IsSaved ? vm.StatusClassess.Where(sc => sc.IsChecked).Select(sc => sc.Name) : null;
        }

        public ITimeDateFilter GetTimeDateFilter(IEnumerable<HistoryColumn> columns, string timeField)
        {
            var vm = new HistoryTimeFilterWindowViewModel(columns, timeField);
            new HistoryTimeFilterWindow(vm).ShowDialog();
            // The window's view model itself serves as the ITimeDateFilter that is returned.
            return vm.IsSaved ? vm : null;
        }

        public void EditHistoryReport(HistoryReportViewEditorViewModel editorViewModel)
        {
            new HistoryReportViewEditorWindow(editorViewModel).ShowDialog();
        }
    }
}
