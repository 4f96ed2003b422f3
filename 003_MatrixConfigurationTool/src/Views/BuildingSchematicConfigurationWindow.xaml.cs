/*
 * Code-behind that binds a building schematic view model and forwards control events to its
 * commands. Floor count and label changes go to AddFloorToTopCommand and
 * SchematicLabelChangedCommand. Each handler casts DataContext to that view model type, so the
 * window must be built with it.
 */
using Matrix.ConfigurationTool.ViewModels;
using Matrix.Common.Ui.Views;
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Matrix.ConfigurationTool.Views
{
    /// <summary>
    /// Interaction logic for BuildingSchematicConfigurationWindow
    /// </summary>
    public sealed partial class BuildingSchematicConfigurationWindow : Window
    {
        #region constructor


        internal BuildingSchematicConfigurationWindow(BuildingSchematicConfigurationWindowViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
        #endregion


       
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only writes the event source's string form to the console; the selection is not
            // used.
            Console.WriteLine(e.Source.ToString());
        }

        private void FloorCountLostFocus(object sender, RoutedEventArgs e)
        {
            var vm = (BuildingSchematicConfigurationWindowViewModel)DataContext;
            Int32 v = System.Convert.ToInt32(((StepperControl)sender).Value);


            // For an existing schematic with unsaved changes, the floor count is not applied when
            // the view model reports devices on that floor number. For example, a stepper value of
            // 5 returns early if FloorContainsDevices(5) is true.
            if (!vm.BuildingSchematics.Value.IsNew && vm.HasChanges)
            {
                if (vm.FloorContainsDevices(System.Convert.ToInt32(((StepperControl)sender).Value)))
                {
                    return;
                }
            }

            // Passes the stepper value as a string; the null-conditional skips the call if no
            // command is set.
            vm.AddFloorToTopCommand?.Execute(((StepperControl)sender).Value.ToString());
        }

        private void SchematicLabelTextChanged(object sender, TextChangedEventArgs e)
        {
            var vm = (BuildingSchematicConfigurationWindowViewModel)DataContext;
            // Every text change sends the full current label text, not the delta.
            vm.SchematicLabelChangedCommand?.Execute((((TextBox)sender).Text));
        }

        private void NumberOfFloorsChange(object sender, TextChangedEventArgs e)
        {
            var vm = (BuildingSchematicConfigurationWindowViewModel)DataContext;
            // Both text-changed handlers cast sender to StepperControl, so they must be attached
            // only to stepper controls.
            vm.AddFloorToTopCommand?.Execute(((StepperControl)sender).Value.ToString());
        }

        private void NumberOfBasementChange(object sender, TextChangedEventArgs e)
        {
            var vm = (BuildingSchematicConfigurationWindowViewModel)DataContext;
            vm.AddFloorToTopCommand?.Execute(((StepperControl)sender).Value.ToString());
        }
    }
}
