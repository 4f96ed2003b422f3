/*
 * Code-behind for a docking pane that loads its XAML and then binds it to the emergency audio
 * groups view model passed in by the caller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Matrix.Workstation.ViewModels;
using Infragistics.Windows.DockManager;

namespace Matrix.Workstation.Panes
{
    /// <summary>
    /// Interaction logic for EmergencyAudioGroupsPane.xaml
    /// </summary>
    public sealed partial class EmergencyAudioGroupsPane : ContentPane
    {
        internal EmergencyAudioGroupsPane(NfnAudioGroupsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
