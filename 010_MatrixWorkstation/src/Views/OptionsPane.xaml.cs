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
        /// Dragging a field into the output format list marks the options as changed; other option
        /// groups are left untouched.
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
    }
}
