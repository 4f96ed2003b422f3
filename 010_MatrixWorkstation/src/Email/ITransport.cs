/*
 * Sends an EmailMessage and takes a Configuration that sets up delivery.
 */
namespace Matrix.Workstation.Email
{
    interface ITransport
    {
        void Send(EmailMessage message);
        void Configure(Configuration configuration);
    }
}
