/*
 * Event payload carrying the user name of a failed login attempt.
 */
namespace Matrix.Workstation.Users
{
    internal sealed class UserChangeFailedEvent
    {
        public UserChangeFailedEvent(string username)
        {
            Username = username;
        }

        public string Username { get; }
    }
}
