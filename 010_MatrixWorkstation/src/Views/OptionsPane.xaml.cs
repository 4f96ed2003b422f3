/*
 * Code-behind for the options pane. It links view events to whichever options group is current: a
 * drag entering an output-format field item marks that group changed, and the e-mail password box
 * is filled and read by hand.
 */
using System.Windows;
using Infragistics.Windows.DockManager;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    internal sealed partial class OptionsPane
    {
        public OptionsPane(OptionsPaneViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Entering a drag counts as a change even if the item is never dropped. When the current
        /// group is not the output-format group, nothing is marked.
        /// </summary>
        private void OnOutputFormatFieldListBoxItemDragEnter(object sender, DragEventArgs e)
        {
            var viewModel =
                (DataContext as OptionsPaneViewModel)?.CurrentOptions as OutputFormatOptionsGroupViewModel;
            if (viewModel != null)
            {
                viewModel.HasChanges = true;
            }
        }

        /// <summary>
        /// A password box has no bindable password: it shows the stored one when loaded and hands
        /// each edit to the e-mail options.
        /// </summary>
        private void OnEmailPasswordBoxLoaded(object sender, RoutedEventArgs e)
        {
            // If the current group is not the e-mail group, or has no password, the box is
            // cleared.
            var viewModel = (DataContext as OptionsPaneViewModel)?.CurrentOptions as EmailOptionsGroupViewModel;
            ((System.Windows.Controls.PasswordBox)sender).Password = viewModel?.Password ?? string.Empty;
        }

        /// <summary>
        /// Edits are written back only while the e-mail group is current.
        /// </summary>
        private void OnEmailPasswordChanged(object sender, RoutedEventArgs e)
        {
            if ((DataContext as OptionsPaneViewModel)?.CurrentOptions is EmailOptionsGroupViewModel viewModel)
            {
                viewModel.Password = ((System.Windows.Controls.PasswordBox)sender).Password;
            }
        }
    }
}
