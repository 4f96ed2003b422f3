using System.Windows;
using Matrix.Common.Ui.ViewModels;

namespace Matrix.Common.Ui.Views
{
    /// <summary>
    /// Asks for a user name and password; the window closes once the view model accepts them.
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow(LoginWindowViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            Loaded += (sender, e) => txtUserName.Focus();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (((LoginWindowViewModel)DataContext).Login(txtPassword.Password))
                DialogResult = true;
        }
    }
}
