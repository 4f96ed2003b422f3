using System.Windows;
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class MacroOptionWindow
    {
        internal MacroOptionWindow(MacroOptionWindowViewModel viewModel)
        {
            // Owned by the main window so it stays in front.
            Owner = Application.Current.MainWindow;
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
