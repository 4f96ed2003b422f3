/*
 * A sign server with an id, a name and an IP address string, its online state and its signs.
 */
using System.Collections.Generic;

namespace Matrix.Workstation.Signs
{
    internal interface ISignServer
    {
        int Id { get; }
        string IpAddress { get; }
        bool IsOnline { get; }
        string Name { get; }
        IEnumerable<Sign> Signs { get; }
    }
}
