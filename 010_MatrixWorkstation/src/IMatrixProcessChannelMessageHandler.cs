/*
 * Receives a message from a process channel as an array of string arguments.
 */
using System.Security.Principal;
using Matrix.Common;

namespace Matrix.Workstation
{
    internal interface IMatrixProcessChannelMessageHandler
    {
        void Receive(string[] args);
    }
}
