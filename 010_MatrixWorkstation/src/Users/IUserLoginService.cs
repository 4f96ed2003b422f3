/*
 * Exposes the current user and publishes changes to it as an observable. It logs in and out,
 * including an automatic log-out, and gives the monitoring profile name.
 */
using System;

namespace Matrix.Workstation.Users
{
    
    public interface IUserLoginService
    {
        IObservable<User> UserChanged { get; }
        User User { get; }

        void LogIn();
        void LogOut();

        void LogOutAutomactically();

        string MonitoringProfileName { get; }
    }
}
