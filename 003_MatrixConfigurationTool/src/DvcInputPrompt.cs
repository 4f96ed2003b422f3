using System;
using System.Windows;
using Matrix.ConfigurationTool.ViewModels;
using Matrix.ConfigurationTool.Views;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Shows one input in the DVC input window; OK closes it only when the validation passes.
    /// </summary>
    internal sealed class DvcInputPrompt
    {
        /// <summary>
        /// True when the window was closed with a valid input.
        /// </summary>
        public bool Edit(DvcInputViewModel dvcInput, Func<bool> validate)
        {
            var viewModel = new DvcInputEditorViewModel(dvcInput, validate);
            new DvcInputWindow(viewModel) { Owner = Application.Current?.MainWindow }.ShowDialog();
            return viewModel.IsSaved;
        }
    }

    internal sealed class DvcInputEditorViewModel : EditorViewModel<DvcInputViewModel>
    {
        public DvcInputEditorViewModel(DvcInputViewModel item, Func<bool> save)
            : base(item, save)
        {
        }
    }
}
