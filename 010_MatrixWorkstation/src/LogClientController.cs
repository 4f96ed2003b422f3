/*
 * Wraps the client transport so that each activate or deactivate command is first written to the
 * command log. The log entry names the command and the logged-in user. An optional name replaces
 * the default translated verb in the log text only.
 */
namespace Matrix.Workstation
{
    using Client;
    using Common;
    using History;
    using Users;

    internal sealed class LogClientController
    {
        public LogClientController(IClientController clientTransport, CommandLogger commandLogger, IUserLoginService userLoginService)
        {
            ClientTransport = clientTransport;
            CommandLogger = commandLogger;
            UserLoginService = userLoginService;
        }

        private IClientController ClientTransport { get; }

        private CommandLogger CommandLogger { get; }

        private IUserLoginService UserLoginService { get; }

        public void Activate(int network, string node, string device, string overrideCommandName = null)
        {
            // The log entry is written before the command is sent, so it is recorded even if
            // sending fails.
            CommandLogger.Log("Command '%1' sent by user %2".Translate(overrideCommandName ?? "Activate".Translate(), UserLoginService.User.NameFml), network, node, device);
            ClientTransport.Activate(network, node, device);
        }

        public void Deactivate(int network, string node, string device, string overrideCommandName = null)
        {
            CommandLogger.Log("Command '%1' sent by user %2".Translate(overrideCommandName ?? "Dectivate".Translate(), UserLoginService.User.NameFml), network, node, device);
            ClientTransport.Deactivate(network, node, device);
        }
    }
}
