/*
 * Runs device commands through the client transport's handle, passing the device's event status
 * and state, and logs each sent command through CommandLogger with the logged-in user's name.
 */
using JetBrains.Annotations;
using Matrix.Common;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.Commands
{
  internal sealed class DeviceCommandExecutor : CommandExecutor
  {
    public DeviceCommandExecutor([NotNull] CommandFileLocator commandFileLocator, [NotNull] ClientTransport clientTransport,
                                 [NotNull] CommandLogger commandLogger, [NotNull] IUserLoginService userLoginService)
      : base(commandFileLocator)
    {
      ClientTransport = clientTransport;
      CommandLogger = commandLogger;
      UserLoginService = userLoginService;
    }

    private ClientTransport ClientTransport { get; }
    private CommandLogger CommandLogger { get; }
    private IUserLoginService UserLoginService { get; }

    /// <summary>
    /// True here, so CommandExecutor sends the status and state of the device's first monitored
    /// off-normal event instead of zeros.
    /// </summary>
    protected override bool UseEventStatus => true;

    protected override nint GetClientHandle() => ClientTransport.GetHandle();

    protected override void LogCommand(IDevice device, string action)
    {
      CommandLogger.Log(TranslatorExtensions.Translate("Command '%1' sent by user %2", 10906, action, UserLoginService.User.NameFml),
        device);
    }
  }
}
