/*
 * Hooks the overview host up to a floorplan control. The control can be supplied before or after
 * this view loads, and whichever of the two happens second calls InitializeOverview.
 */
using Honeywell.Ldc.Ui;
using System.Windows;
using System.Windows.Controls;

namespace Matrix.Workstation.Views
{
    sealed partial class FloorplanOverviewControl
    {
        public FloorplanOverviewControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private FloorplanControl FloorplanControl { get; set; }

        public void SetFloorplanControl(FloorplanControl floorplanControl)
        {
            FloorplanControl = floorplanControl;
            // If the view has already loaded, the overview is set up right away. Otherwise
            // OnLoaded does it later.
            if (_isLoaded)
            {
                FloorplanControl.InitializeOverview(Host);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A load while hidden does not count. The handler stays attached until a visible load,
            // then detaches so this path runs only once.
            if (IsVisible)
            {
                _isLoaded = true;
                FloorplanControl?.InitializeOverview(Host);
                Loaded -= OnLoaded;
            }
        }

        private bool _isLoaded;
    }
}
