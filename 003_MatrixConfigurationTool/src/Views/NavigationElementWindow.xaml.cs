using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class NavigationElementWindow
    {
        internal NavigationElementWindow(NavigationElementWindowViewModel viewModel)
        {
            // The DataContext is set first, so bindings resolve during InitializeComponent.
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
