/*
 * User control for a smoke control building schematic that takes its view model as DataContext
 * before loading its XAML, so bindings resolve against it from creation.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;
using Matrix.ConfigurationTool.ViewModels;
using System.Windows.Markup;
using Matrix.Common.Ui.Views;

namespace Matrix.ConfigurationTool.Modularization.SmokeControl
{
    /// <summary>
    /// Interaction logic for SmokeControlBuildingSchematic.xaml
    /// </summary>
    public sealed partial class SmokeControlBuildingSchematic : UserControl
    {
        internal SmokeControlBuildingSchematic(SmokeControlBuildingSchematicViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
