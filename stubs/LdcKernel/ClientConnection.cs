// Stand-in: the program's connection to the panel network through the native client kernel. It
// connects to no panel; its Client raises only what is handed in to it.
using System;

namespace Matrix.Common
{
    /// <summary>
    /// Holds the kernel client that the program services.
    /// </summary>
    public sealed class ClientConnection : IDisposable
    {
        public Client Client { get; } = new Client();

        public void Dispose()
        {
            Client.Dispose();
        }
    }
}
