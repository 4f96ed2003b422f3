using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class BackgroundIconsWindow
    {
        internal BackgroundIconsWindow(BackgroundIconsViewModel viewModel)
        {
            DataContext = viewModel;
            // The points are matched to devices once the window is shown.
            Loaded += (sender, e) => viewModel.LoadCommand.Execute(null);
            InitializeComponent();
        }
    }
}
