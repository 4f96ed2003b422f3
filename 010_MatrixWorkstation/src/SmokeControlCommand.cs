namespace Matrix.Workstation
{
    using System.Collections.Generic;
    using System.Linq;
    using Client;
    using Common;
    using Users;
    using ViewModels;

    /// <summary>
    /// The base factory returns no commands for any icon.
    /// </summary>
    internal class SmokeControlCommandFactoryBase
    {
        public virtual IEnumerable<INamedCommand> CreateCommands(IIcon icon)
        {
            return Enumerable.Empty<INamedCommand>();
        }
    }

    /// <summary>
    /// Base for named smoke-control commands. It holds the shared client, control state,
    /// verification, icon and smoke-control objects for subclasses, and Execute gates subclass work
    /// on both control state and user permission.
    /// </summary>
    internal abstract class SmokeControlCommand : NamedCommand
    {
        protected SmokeControlCommand(string name, LogClientController client, SmokeControlControlState controlState, SmokeControlVerification verification, IIcon icon, IUserLoginService userLoginService, SmokeControlIcons smokeControl) : base(name)
        {
            Client = client;
            ControlState = controlState;
            Icon = icon;
            UserLoginService = userLoginService;
            SmokeControl = smokeControl;
            Verification = verification;
        }

        protected LogClientController Client { get; }

        protected SmokeControlVerification Verification { get; }

        protected SmokeControlControlState ControlState { get; }

        private IUserLoginService UserLoginService { get; }

        protected IIcon Icon { get; }

        protected SmokeControlIcons SmokeControl { get; }

        public override bool CanExecute(object parameter)
        {
            return false;
        }

        public override void Execute(object execute)
        {
            // ExecuteInternal runs only when the control state reports control and the logged-in
            // user has point-control permission. Otherwise the call does nothing.
            if (ControlState.HasControl && UserLoginService.User.Permissions.HasPointControl)
            {
                ExecuteInternal();
            }
        }

        protected virtual void ExecuteInternal()
        {
        }
    }

    internal sealed class SmokeControlOnCommand : SmokeControlCommand
    {
        /// <summary>
        /// Passes the translated "On" name to the base. Its ExecuteInternal override is empty.
        /// </summary>
        public SmokeControlOnCommand(LogClientController client, SmokeControlControlState controlState, SmokeControlVerification verification, IUserLoginService userLoginService, IIcon icon, SmokeControlIcons smokeControl)
            : base("On".Translate(), client, controlState, verification, icon, userLoginService, smokeControl)
        {
        }

        protected override void ExecuteInternal()
        {
        }
    }

    internal sealed class SmokeControlOffCommand : SmokeControlCommand
    {
        /// <summary>
        /// Passes the translated "Off" name to the base. Its ExecuteInternal override is empty.
        /// </summary>
        public SmokeControlOffCommand(LogClientController client, SmokeControlControlState controlState, SmokeControlVerification verification, IUserLoginService userLoginService, IIcon icon, SmokeControlIcons smokeControl)
            : base("Off".Translate(), client, controlState, verification, icon, userLoginService, smokeControl)
        {
        }

        protected override void ExecuteInternal()
        {
        }
    }
}
