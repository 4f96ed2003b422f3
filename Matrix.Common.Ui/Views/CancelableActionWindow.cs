using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Matrix.Common.Ui.Views
{
    /// <summary>
    /// Shows a message with a Cancel button while a long action runs.
    /// </summary>
    public sealed class CancelableActionWindow : Window
    {
        private CancelableActionWindow(string title, string message, CancellationTokenSource cancellation)
        {
            Title = title;
            Width = 400;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var cancelButton = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right };
            cancelButton.Click += (sender, e) => Close();
            Content = new StackPanel { Margin = new Thickness(10), Children = { new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) }, cancelButton } };
            Closed += (sender, e) => cancellation.Cancel();
        }

        /// <summary>
        /// Runs the action on a single-threaded apartment thread of its own and returns when it is
        /// done or the user cancels: closing the window cancels the token that the action is given.
        /// </summary>
        public static void Show(string title, string message, Action<CancellationToken> action)
        {
            using (var cancellation = new CancellationTokenSource())
            {
                var window = new CancelableActionWindow(title, message, cancellation) { Owner = Application.Current?.MainWindow?.IsVisible == true ? Application.Current.MainWindow : null };
                var thread = new Thread(() =>
                {
                    try
                    {
                        action(cancellation.Token);
                    }
                    finally
                    {
                        window.Dispatcher.BeginInvoke(new Action(() => { if (window.IsVisible) window.Close(); }));
                    }
                }) { IsBackground = true };
                thread.SetApartmentState(ApartmentState.STA);
                window.Loaded += (sender, e) => thread.Start();
                window.ShowDialog();
            }
        }
    }
}
