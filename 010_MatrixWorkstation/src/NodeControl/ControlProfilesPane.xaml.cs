/*
 * Code-behind that attaches the control profiles view model before the XAML loads.
 */
namespace Matrix.Workstation.NodeControl
{
    public sealed partial class ControlProfilesPane
    {
        internal ControlProfilesPane(ControlProfilesPaneViewModel viewModel)
        {
            DataContext = viewModel;

            InitializeComponent();
        }
    }
}
