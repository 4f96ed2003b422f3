/*
 * Sends the alarm signal command (Evacuate) to matching nodes on every network with an address
 * above 1, logging each send with the user's name. IsAllowed mirrors the logged-in user's
 * CanEvacuate permission, is recomputed on each user change, and raises IsAllowedChanged through
 * SetField.
 */
using System;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;
using Prism.Mvvm;

namespace Matrix.Workstation.Ulc
{
    internal sealed class AlarmSignalCommand
    {
        bool _isAllowed;

        public AlarmSignalCommand(
            IMatrixDataCache matrixDataCache,
            IClientController clientTransport,
            IUserLoginService userLoginService,
            CommandLogger commandLogger)
        {
            MatrixDataCache = matrixDataCache;
            ClientTransport = clientTransport;
            UserLoginService = userLoginService;
            CommandLogger = commandLogger;

            // Also computed right away, so IsAllowed is set before any user change arrives.
            UserLoginService.UserChanged.Subscribe(_ => UpdateIsAllowed());
            UpdateIsAllowed();
        }

        public event EventHandler IsAllowedChanged;

        private IMatrixDataCache MatrixDataCache { get; }
        private IClientController ClientTransport { get; }
        private IUserLoginService UserLoginService { get; }
        private CommandLogger CommandLogger { get; }

        public bool IsAllowed
        {
            get { return _isAllowed; }
            set { this.SetField(ref _isAllowed, value, () => IsAllowedChanged?.Invoke(this, EventArgs.Empty)); }
        }

        private void UpdateIsAllowed()
        {
            IsAllowed = UserLoginService.User.Permissions.CanEvacuate;
        }

        public void Execute()
        {
            // Networks 0 and 1 are excluded, and only addresses that Nfn.IsNode accepts are sent
            // to. Each matching node gets its own log entry and Evacuate call. Execute itself does
            // not check IsAllowed; the view model's IsApplicable gates the button.
            MatrixDataCache.Networks
                .Where(n => n.Address > 1)
                .SelectMany(net => net.Nodes)
                .Where(node => Nfn.IsNode(node.Address))
                .ForEach(node =>
                {
                    CommandLogger.Log("Command '%1' sent by user %2".Translate("Alarm Signal".Translate(), UserLoginService.User.NameFml), node);
                    ClientTransport.Evacuate(node.Network.Address, node.Address);
                });
        }
    }
}
