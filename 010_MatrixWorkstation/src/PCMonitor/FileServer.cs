/*
 * Starts a file transport server for AppType.Ipm that serves the live data directory, and returns
 * the server so the caller owns and disposes it.
 */
namespace Matrix.Workstation.PCMonitor
{
    using System;
    using Matrix.Common;
    using Matrix.Common.Interop.LdcSharedKernel;

    internal static class FileServer
    {
        public static IDisposable Run(IMatrixFileSystem fileSystem)
        {
            var fileServer = new FileTransportServer(AppType.Ipm, fileSystem.LiveData.Directory);
            fileServer.Start();
            return fileServer;
        }
    }
}
