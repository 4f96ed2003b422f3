/*
 * Uses the migration view model as its data context and closes when that model raises Exit. Once
 * loaded, it centres itself on the primary screen.
 */
using System.Windows;
using System.Windows.Forms;

namespace Matrix.IncidentMonitorDataMigration
{
    /// <summary>
    /// Interaction logic for IncidentMonitorMigrationWindow.xaml
    /// </summary>
    public sealed partial class IncidentMonitorMigrationWindow : Window
    {
        internal IncidentMonitorMigrationWindow(IncidentMonitorMigrationWindowViewModel viewModel)
        {
            DataContext = viewModel;
            viewModel.Exit += (sender, e) => { Close(); };
            // Centring runs in Loaded because ActualWidth and ActualHeight are set only after
            // layout; a 1920-wide screen at X 0 and a 600-wide window give Left 660.
            Loaded += (sender, e) => {
                var bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                Left = bounds.X + bounds.Width / 2 - ActualWidth / 2;
                Top = bounds.Y + bounds.Height / 2 - ActualHeight / 2;
            };
            InitializeComponent();
        }
    }
}
