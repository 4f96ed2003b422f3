/*
 * Pairs a display name with the command a context menu item runs; both are fixed at construction.
 */
using System.Windows.Input;

namespace Matrix.Workstation.ViewModels
{
   internal sealed class TestMonitoringMenuItemsModel
    {
        public TestMonitoringMenuItemsModel(string name, ICommand command)
        {
            Name = name;
            Command = command;
        }

        public string Name { get; }

        public ICommand Command { get; }
    }
}
