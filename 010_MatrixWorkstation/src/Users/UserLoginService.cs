/*
 * Tracks the current user and switches it on login and logout. The user is held in a static field,
 * so a new instance starts from the user an earlier one left. Each change is pushed to UserChanged
 * and published as a UserChangedEvent. Logging out switches to the default user; if test
 * monitoring is active, its configuration is cleared on any user change. Automatic logout is
 * refused during test monitoring and an advise event is reported instead.
 */
using System;
using System.Reactive.Linq;
using System.Windows.Threading;

namespace Matrix.Workstation.Users
{
    using Common;
    using AdviseEvents;

    internal sealed class UserLoginService : IUserLoginService
    {
        /// <summary>
        /// Static, so it is shared by every instance and survives a new service being built.
        /// </summary>
        private static User _user;
        public IAdviseEventReporter AdviseEventReporter { get; set; }

        private readonly AppLoadBehaviorSubject<User> _userChanged =
            new AppLoadBehaviorSubject<User>(null);
        public UserLoginService(DataModule data, IEventAggregator eventAggregator, ILoginDialog loginDialog, ILoginService loginService)
        {
            Data = data;
            EventAggregator = eventAggregator;
            LoginDialog = loginDialog;
            LoginService = loginService;

            var userId = _user?.Id ?? DbUser.DefaultUserID;
            // Falls back to the default user when the stored id is no longer in the cache.
            SetUser(Data.MatrixDataCache.GetUser(userId) ?? Data.MatrixDataCache.GetUser(DbUser.DefaultUserID));
            if ((_user?.Id) == DbUser.DefaultUserID)
                LoginService.LogOut();  // Make sure login window will be displayed when applciation starts.
        }

        public string MonitoringProfileName => Data.MatrixDataCache.GetMonitoringProfile(Data.WorkstationData.ActiveMonitoringProfile).Name;

        /// <summary>
        /// Subscribers receive changes on the dispatcher at Normal priority.
        /// </summary>
        public IObservable<User> UserChanged =>
            _userChanged.ObserveOnDispatcher(DispatcherPriority.Normal);
        private DataModule Data { get; }

        private IEventAggregator EventAggregator { get; }

        private ILoginDialog LoginDialog { get; }

        private ILoginService LoginService { get; }

        public User User => _user;

        public void Dispose()
        {
            _userChanged.OnCompleted();
        }

        public void LogIn()
        {
            // The dialog is told whether a non-default user is logged in. A null result means no
            // user was chosen, and nothing changes.
            var userId = LoginDialog.Open(_user.Id != DbUser.DefaultUserID, Data.MatrixDataCache);
            if (userId.HasValue)
                ChangeUser(userId.Value);
        }

        public void LogOut()
        {
            LoginService.LogOut();
            ChangeUser(DbUser.DefaultUserID);
        }

        public void LogOutAutomactically()
        {
            if (Data?.MatrixDataCache != null && Data.MatrixDataCache.IsTestMonitoringActive)
            {
                // AdviseEventReporter is assigned from outside; if it is unset, the refusal is
                // silent.
                AdviseEventReporter?.Add(new AdviseEvent(MLStrings.TestMonitoringInProgressCannotAutolLogout, MLStrings.Logout));
            }
            else
            {
                LoginService.LogOut();
                ChangeUser(DbUser.DefaultUserID);
            }
        }

        private void ChangeUser(int userId)
        {
            var user = Data.MatrixDataCache.GetUser(userId) ?? Data.MatrixDataCache.GetUser(DbUser.DefaultUserID);
            // The same user again is a no-op, so no duplicate notifications and no clearing of
            // test monitoring.
            if (_user == null || _user.Id != user.Id)
            {
                SetUser(user);
                if (Data != null && Data.MatrixDataCache.IsTestMonitoringActive)
                {
                    MatrixDataUpdate matrixDataUpdate = new MatrixDataUpdate(Data);
                    matrixDataUpdate.ClearExistingTestMonitoringConfiguration();
                }
            }
        }

        private void SetUser(User user)
        {
            // Set before notifying, so subscribers that read User see the new value.
            _user = user;
            _userChanged.OnNext(user);
            EventAggregator.Publish(new UserChangedEvent(user));
        }
    }
}
