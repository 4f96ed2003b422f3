/*
 * Event payload published with the user who has just become current.
 */
namespace Matrix.Workstation.Users
{
    internal sealed class UserChangedEvent
    {
        public UserChangedEvent(User user)
        {
            User = user;
        }

        public User User { get; }
    }
}
