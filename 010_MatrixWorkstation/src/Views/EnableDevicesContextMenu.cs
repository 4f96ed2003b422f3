/*
 * A context menu that fills itself with device-enable commands whenever its DataContext changes.
 * The items come from a DisableStatusClassContextMenuCommands object: each item is headed by its
 * command's Name and runs that command. Any other DataContext leaves the menu empty.
 */
using System.Windows.Controls;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    sealed class EnableDevicesContextMenu : ContextMenu
    {
        public EnableDevicesContextMenu()
        {
            // Without this, WPF would look for a default style keyed to this subclass and the menu
            // would not get the ContextMenu look.
            DefaultStyleKey = typeof(ContextMenu);
            DataContextChanged += (sender, e) => BuildContextMenu();
        }

        private void BuildContextMenu()
        {
            // Clearing first stops a DataContext swap from adding a second set of items after the
            // old ones.
            Items.Clear();

            var commands = DataContext as DisableStatusClassContextMenuCommands;
            if (commands == null)
            {
                return;
            }

            Items.Add(new MenuItem { Header = commands.EnableDeviceCommand.Name, Command = commands.EnableDeviceCommand });
            Items.Add(new MenuItem { Header = commands.EnableNodeControlledDevicesCommand.Name, Command = commands.EnableNodeControlledDevicesCommand });
            // When IsUKBrand is true this item is left out, so the menu has three items and a
            // separator instead of four.
            if (!commands.IsUKBrand)
            {
                Items.Add(new MenuItem { Header = commands.EnableIfPointNotAcitveCommand.Name, Command = commands.EnableIfPointNotAcitveCommand });
            }

            Items.Add(new Separator());

            Items.Add(new MenuItem { Header = commands.EnableControlledDevicesCommand.Name, Command = commands.EnableControlledDevicesCommand });
        }
    }
}
