using System;
using System.Reactive.Subjects;
using System.Threading;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation;
using Matrix.Workstation.Users;

namespace Matrix.Tests.Workstation
{
    // The logged-in user as the tests hand it to the classes they build: Set logs a user in with the given rights and publishes
    // the change; the log-outs are counted.
    internal sealed class Login : IUserLoginService
    {
        private readonly Subject<User> changed = new Subject<User>();

        public int LogOuts;

        public int AutoLogOuts;

        public IObservable<User> UserChanged => changed;

        public User User { get; private set; }

        public string MonitoringProfileName => null;

        public void Set(SecurityOptionsEnum options, int id = 5)
        {
            User = new User(new DbUser { UserKey = id, FirstName = "Ann", SecurityOptions = (int)options });
            changed.OnNext(User);
        }

        public void LogIn() { }

        public void LogOut() => Interlocked.Increment(ref LogOuts);

        public void LogOutAutomactically() => Interlocked.Increment(ref AutoLogOuts);
    }
}
