/*
 * Audio groups window whose constructor sets the given view model as DataContext before
 * InitializeComponent, so XAML bindings resolve against it.
 */
using System.CodeDom.Compiler;
using Matrix.ConfigurationTool.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Matrix.ConfigurationTool.Views
{
    /// <summary>
    /// Interaction logic for AudioGroupsWindow.xaml
    /// </summary>
    public sealed partial class AudioGroupsWindow : Window
    {
        internal AudioGroupsWindow(AudioGroupsViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();

        }
    }
}
