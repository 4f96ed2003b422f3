using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using Matrix.Common.Ui.ViewModels;

namespace Matrix.Common.Ui.Views
{
    /// <summary>
    /// Shows the progress of a long task.
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow(ProgressWindowViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>
        /// Runs the action on a thread of its own (a single-threaded apartment with
        /// <paramref name="sta"/>) while the window shows its progress, and returns when it is
        /// done. The user cannot close the window meanwhile; an exception of the action is thrown
        /// here.
        /// </summary>
        public static void ShowDialog(string title, Action<IProgressReporter> action, bool sta)
        {
            var viewModel = new ProgressWindowViewModel(title);
            var window = new ProgressWindow(viewModel) { Owner = Application.Current?.MainWindow?.IsVisible == true ? Application.Current.MainWindow : null };
            var isDone = false;
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    action(viewModel);
                }
                catch (Exception e)
                {
                    error = e;
                }
                window.Dispatcher.BeginInvoke(new Action(() =>
                {
                    isDone = true;
                    window.Close();
                }));
            }) { IsBackground = true };
            if (sta)
                thread.SetApartmentState(ApartmentState.STA);

            window.Closing += (sender, e) => e.Cancel = !isDone;
            window.Loaded += (sender, e) => thread.Start();
            window.ShowDialog();

            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }
    }
}
