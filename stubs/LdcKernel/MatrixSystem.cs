// Stand-in: the native kernel's view of this PC in the Matrix system (LdcSharedKernel): the
// identity of the PC and the address of an application on the panel network. The kernel is not
// available, so the PC's name stands for its identity, and an address's key is its own text.
using System;

namespace Matrix.Common.Interop.LdcSharedKernel
{
    public sealed class MatrixSystem
    {
        public static MatrixSystem Instance { get; } = new MatrixSystem();

        /// <summary>The identity of this PC among the PCs of the system.</summary>
        public string LocalSystemId => Environment.MachineName;
    }

    /// <summary>The address of an application: its type, the IP address of its PC and the PC's identity.</summary>
    public sealed class MatrixApplicationAddress : IDisposable
    {
        public MatrixApplicationAddress(AppType appType, byte[] ipAddress, string id)
        {
            Key = $"{string.Join(".", ipAddress)} {(int)appType} {id}";
        }

        /// <summary>The address as the node address of the application on the site network.</summary>
        public string Key { get; }

        public void Dispose()
        {
        }
    }
}
