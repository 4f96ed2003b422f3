/*
 * Menu entry with the translated "Login..." caption; executing it starts the interactive login
 * through UserLoginService.
 */
namespace Matrix.Workstation.Users
{
    using Common;
    using ViewModels;

    internal sealed class UserLoginMenuItem : MenuItemViewModel
    {
        public UserLoginMenuItem(IUserLoginService userLoginService)
            : base("Login...".TranslateUi(5113))
        {
            UserLoginService = userLoginService;
        }

        private IUserLoginService UserLoginService { get; }

        protected override void Execute()
        {
            UserLoginService.LogIn();
        }
    }
}
