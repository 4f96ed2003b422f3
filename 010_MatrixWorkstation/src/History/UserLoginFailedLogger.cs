namespace Matrix.Workstation.History
{
    using Common;
    using Users;

    /// <summary>
    /// Turns failed log-ins into UserChangeFailedEvent messages on the event aggregator.
    /// </summary>
    internal sealed class UserLoginFailedLogger : ILoginFailedLogger
    {
        public UserLoginFailedLogger(IEventAggregator eventAggregator)
        {
            EvetnEventAggregator = eventAggregator;
        }

        private IEventAggregator EvetnEventAggregator { get; }

        public void LogFailure(string user)
        {
            EvetnEventAggregator.Publish(new UserChangeFailedEvent(user));
        }
    }
}
