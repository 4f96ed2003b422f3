using System.Security.Principal;
using Matrix.Common;
using Matrix.Common.Cmd;

namespace Matrix.Workstation
{
    internal interface IMatrixProcessChannelMessageHandler
    {
        void Receive(string[] args);
    }
}
