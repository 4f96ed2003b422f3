using Prism.Mvvm;

namespace Matrix.Common.Ui.ViewModels
{
    /// <summary>
    /// A log-in as a LoginWindow takes it: ResultUserId holds the user once the login service has
    /// accepted the name and password, and stays null otherwise.
    /// </summary>
    public class LoginWindowViewModel : BindableBase
    {
        private string _userName;
        private string _errorMessage;

        /// <param name="canLogOut">Whether a user is logged in who may log out (the workstation's); the Configuration Tool passes false.</param>
        public LoginWindowViewModel(ILoginService loginService, bool canLogOut)
        {
            LoginService = loginService;
        }

        /// <summary>
        /// The Workstation's log-in: it passes its data cache, and true. The window asks for a
        /// name and a password only, so neither is read.
        /// </summary>
        public LoginWindowViewModel(ILoginService loginService, bool canLogOut, bool isWorkstation, object matrixDataCache)
            : this(loginService, canLogOut)
        {
        }

        private ILoginService LoginService { get; }

        public string UserName
        {
            get { return _userName; }
            set { SetProperty(ref _userName, value); }
        }

        /// <summary>Why the last log-in was refused; null when none was.</summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set { SetProperty(ref _errorMessage, value); }
        }

        public int? ResultUserId { get; private set; }

        /// <summary>
        /// Logs the user in with the password; false, with ErrorMessage set, when refused.
        /// </summary>
        public bool Login(string password)
        {
            ResultUserId = LoginService.Login(UserName, password);
            ErrorMessage = ResultUserId == null ? "Invalid user name or password.".Translate() : null;
            return ResultUserId != null;
        }
    }
}
