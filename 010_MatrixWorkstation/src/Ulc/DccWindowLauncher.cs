/*
 * Keeps one Dcc window at a time, closing any earlier window before the new one is shown modally.
 */
using System.Windows;

namespace Matrix.Workstation.Ulc
{
    internal sealed class DccWindowLauncher
    {
        private Window Window { get; set; }

        public void Launch( DccWindowViewModel viewModel )
        {
            Window?.Close();
            Window = new DccWindow( viewModel );
            Window.ShowDialog();
        }
    }
}
