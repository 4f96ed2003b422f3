using System;
using System.Windows;
using Matrix.Common.Ui.ViewModels;

namespace Matrix.Common.Ui.Views
{
    /// <summary>
    /// Counts down and closes when the time is up or the user chooses the button, whichever comes
    /// first.
    /// </summary>
    public partial class CountdownWindow : Window
    {
        public CountdownWindow(CountdownWindowViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.Elapsed += (sender, e) => Dispatcher.BeginInvoke(new Action(Close));
            Closed += (sender, e) => viewModel.Dispose();
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
