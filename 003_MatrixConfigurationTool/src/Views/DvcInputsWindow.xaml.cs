using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class DvcInputsWindow
    {
        internal DvcInputsWindow(DvcInputsViewModel viewModel)
        {
            // The DataContext is assigned before InitializeComponent, so bindings see the view
            // model.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
