/*
 * Writes a single text message to the email component's log.
 */
namespace Matrix.Workstation.Email
{
    interface ILogger
    {
        void Log(string message);
    }
}
