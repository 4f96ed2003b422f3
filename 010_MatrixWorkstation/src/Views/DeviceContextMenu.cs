/*
 * Rebuilds a context menu from its data context each time that context changes. The menu starts
 * with a title row that can't be clicked, followed by the device commands. User-response commands
 * go under one submenu, and the clear-event, linked-media and panel sections are split by
 * separators.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Matrix.Common;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
  internal sealed class DeviceContextMenu : ContextMenu
  {
    public DeviceContextMenu()
    {
      // Makes this subclass use the standard ContextMenu style instead of one keyed to its own
      // type.
      DefaultStyleKey = typeof(ContextMenu);
      DataContextChanged += (sender, e) => BuildContextMenu();
    }

    private void BuildContextMenu()
    {
      // Clearing first means a new data context never keeps stale items. A context that does not
      // implement the view model interface leaves the menu empty.
      Items.Clear();

      if (!(DataContext is IDeviceContextMenuViewModel dataContext))
      {
        return;
      }

      // Turning off hit testing stops the title row from being clicked or highlighted.
      Items.Add(new MenuItem
      {
        Header = dataContext.Title,
        IsHitTestVisible = false,
        Background = (Brush) Application.Current.Resources["DefaultBackgroundColorBrush"]
      });
      
      if (dataContext.SmokeControlDeviceCommands.Count > 0)
      {
        foreach (var command in dataContext.SmokeControlDeviceCommands)
        {
          Items.Add(new MenuItem
          {
            Header = command.Name,
            Command = command
          });
        }
      }
      
      // All user-response commands nest under a single parent item instead of sitting at the top
      // level.
      if (dataContext.UserResponseCommands.Count > 0)
      {
        var menu = new MenuItem
        {
          Header = MLStrings.EnterUserResponse
        };
        Items.Add(menu);
        foreach (var command in dataContext.UserResponseCommands)
        {
          menu.Items.Add(new MenuItem
          {
            Header = command.Name,
            Command = command
          });
        }
      }

      if (dataContext.DeviceHistoryCommand != null)
      {
        Items.Add(new MenuItem
        {
          Header = dataContext.DeviceHistoryCommand.Name,
          Command = dataContext.DeviceHistoryCommand
        });
      }

      if (dataContext.ClearEventCommand != null)
      {
        // A separator is added only when the last item is not already one. This stops doubled
        // separators when an earlier section added one and nothing followed it.
        if (!(Items.GetValueAtIndexOrDefault2(Items.Count - 1) is Separator))
        {
          Items.Add(new Separator());
        }

        Items.Add(new MenuItem
        {
          Header = dataContext.ClearEventCommand.Name,
          Command = dataContext.ClearEventCommand
        });
      }

      if (dataContext.LinkedMediaCommands.Count > 0)
      {
        if (!(Items.GetValueAtIndexOrDefault2(Items.Count - 1) is Separator))
        {
          Items.Add(new Separator());
        }

        foreach (var command in dataContext.LinkedMediaCommands)
        {
          Items.Add(new MenuItem
          {
            Header = command.Name,
            Command = command
          });
        }
      }

      if (dataContext.PanelCommands.Count > 0)
      {
        if (!(Items.GetValueAtIndexOrDefault2(Items.Count - 1) is Separator))
        {
          Items.Add(new Separator());
        }

        foreach (var command in dataContext.PanelCommands)
        {
          Items.Add(new MenuItem
          {
            Header = command.Name,
            Command = command
          });
        }
      }
    }
  }
}
