using System.Windows;
using Matrix.Common.Ui.ViewModels;

namespace Matrix.Common.Ui.Views
{
    /// <summary>
    /// Asks the user for a line of text; the view model holds the text and whether OK was chosen.
    /// </summary>
    public partial class TextInputWindow : Window
    {
        public TextInputWindow(TextInputViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.Saved += (sender, e) => DialogResult = true;
            Loaded += (sender, e) => txtText.Focus();
        }
    }
}
