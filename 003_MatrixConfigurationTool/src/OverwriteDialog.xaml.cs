/*
 * Overwrite dialog owned by the main window. The view model's command stores the chosen result and
 * raises Exit, which closes the dialog. If the dialog is closed any other way, the result stays
 * Cancel.
 */
using System.Windows;
using System.Windows.Input;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Interaction logic for OverwriteDialog.xaml
    /// </summary>
    public sealed partial class OverwriteDialog
    {
        internal OverwriteDialog(OverwriteDialogViewModel viewModel)
        {
            Owner = Application.Current.MainWindow;
            DataContext = viewModel;
            // Closing is tied to the view model's Exit event, so a selected action both sets the
            // result and closes the window.
            viewModel.Exit += (sender, e) => Close();
            InitializeComponent();
        }
    }

    internal sealed class OverwriteDialogViewModel
    {
        public OverwriteDialogResult OverwriteDialogResult { get; set; } = OverwriteDialogResult.Cancel;

        public OverwriteDialogViewModel()
        {
            SelectActionCommand = new DelegateCommand<OverwriteDialogResult>(res => { OverwriteDialogResult = res; Exit?.Invoke(this, System.EventArgs.Empty); });
        }

        public event System.EventHandler Exit;

        public ICommand SelectActionCommand { get; }
    }
}
