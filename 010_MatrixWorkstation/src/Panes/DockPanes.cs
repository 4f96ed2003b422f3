/*
 * Code-behind for two panes. Each constructor builds its XAML content and then binds it to the
 * view model it receives. The constructors are internal, so only this assembly creates these
 * panes.
 */
namespace Matrix.Workstation.Panes
{
    /// <summary>
    /// Interaction logic for SmokeOperationsPane.xaml
    /// </summary>
    public sealed partial class SmokeOperationsPane 
    {
        internal SmokeOperationsPane(ViewModels.SmokeOperationsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }

    public sealed partial class GeneralAudioGroupsPane
    {
        internal GeneralAudioGroupsPane(ViewModels.NfnGeneralAudioGroupsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
