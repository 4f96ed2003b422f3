/*
 * Reports a failed login by publishing a UserChangeFailedEvent with the attempted user name on the
 * event aggregator.
 */
namespace Matrix.Workstation.History
{
    using Common;
    using Users;

    internal sealed class UserLoginFailedLogger : ILoginFailedLogger
    {
        public UserLoginFailedLogger(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
        }

        private IEventAggregator EventAggregator { get; }

        public void LogFailure(string user)
        {
            EventAggregator.Publish(new UserChangeFailedEvent(user));
        }
    }
}
