/*
 * Base for running a plugin menu command on a device. Execute finds the menu for the device's node
 * type through CommandFileLocator and picks the item whose CommandId equals the action. It then
 * calls that item forward or inverse with the device's network, node and device addresses.
 * Subclasses supply the client handle and decide whether event status and state are sent.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Matrix.Common;
using Matrix.Common.Ui.ViewModels;

namespace Matrix.Workstation.Commands
{
  internal abstract class CommandExecutor
  {
    protected CommandExecutor([NotNull] CommandFileLocator commandFileLocator) { CommandFileLocator = commandFileLocator; }

    private CommandFileLocator CommandFileLocator { get; }
    protected abstract nint GetClientHandle();
    protected abstract bool UseEventStatus { get; }

    protected virtual void LogCommand(IDevice device, string action) { }

    public void Execute(int action, IDevice device, bool inverseCommand = false)
    {
      // The menu is disposed when the block ends; using accepts a null result from Locate, and the
      // null check then skips the command.
      using (var menu = CommandFileLocator.Locate(device.Node.NodeType.Id))
        if (menu != null)
        {
          PluginMenuItem item = menu.FirstOrDefault(a => a.CommandId == action);
          // The first monitored, off-normal event on the device supplies status and state; when
          // there is no such event, or UseEventStatus is false, both are sent as 0.
          IEvent cause = device.Events.FirstOrDefault(e => e.IsMonitored && e.IsOffnormal);
          int status = UseEventStatus && cause != null ? cause.StatusId : 0;
          int state = UseEventStatus && cause != null ? cause.StateId : 0;
          nint clientHandle = GetClientHandle();

          // A zero handle or an unknown CommandId turns the call into a silent no-op, with nothing
          // logged.
          if (clientHandle != IntPtr.Zero && item != null)
          {
            LogCommand(device, item.Name);
            if (inverseCommand)
              item.ExecuteInverse(clientHandle,
                (uint) device.Node.Network.Address,
                device.Node.Address,
                device.Node.NodeType.Id,
                device.Address,
                status,
                state);
            else
              item.Execute(clientHandle,
                (uint) device.Node.Network.Address,
                device.Node.Address,
                device.Node.NodeType.Id,
                device.Address,
                status,
                state);
          }
        }
    }
  }
}
