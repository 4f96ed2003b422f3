/*
 * Immutable description of one runnable command on one device, built by DeviceCommandAccessor and
 * MacroCommandService. Action is the plugin menu CommandId that CommandExecutor later matches. The
 * three Has flags are computed permission and control results, which callers such as MacroExecuter
 * check before executing.
 */
using JetBrains.Annotations;
using Matrix.Common;

namespace Matrix.Workstation.Commands
{
  internal sealed class ClientCommand
  {
    public ClientCommand([NotNull] string name, int action, [CanBeNull] string applicationName, bool hasConfirmation,
                         [NotNull] IDevice target, bool hasControl, bool hasUserPermissions, bool hasKeyPermissions)
    {
      Name = name;
      Action = action;
      ApplicationName = applicationName;
      HasConfirmation = hasConfirmation;
      Target = target;
      HasControl = hasControl;
      HasUserPermissions = hasUserPermissions;
      HasKeyPermissions = hasKeyPermissions;
    }

    [NotNull]
    public string Name { get; }

    public int Action { get; }

    [CanBeNull]
    public string ApplicationName { get; }

    [NotNull]
    public IDevice Target { get; }

    public bool HasConfirmation { get; }

    public bool HasControl { get; }

    public bool HasUserPermissions { get; }

    public bool HasKeyPermissions { get; }
  }
}
