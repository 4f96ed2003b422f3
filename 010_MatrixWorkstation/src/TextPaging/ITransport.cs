/*
 * Takes the paging configuration and sends a message to a phone number with a PIN.
 */
namespace Matrix.Workstation.TextPaging
{
    
    internal interface ITransport
    {
        void Configure(IConfiguration configuration);
        void Send(string phoneNumber, string pin, string message);
    }
}
