using System.Windows;
using Matrix.Common.Ui.ViewModels;

namespace Matrix.Common.Ui.Views
{
    /// <summary>
    /// The program's splash: on top while the program starts, until it is closed; as the About
    /// window, a click or a key closes it.
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow(MatrixSplashWindowViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            ShowInTaskbar = viewModel.IsAbout;
            Topmost = !viewModel.IsAbout;
            if (viewModel.IsAbout)
            {
                MouseDown += (sender, e) => Close();
                KeyDown += (sender, e) => Close();
            }
        }
    }
}
