// Stand-in: the server of the workstations' file transfer. It serves its folder to FileTransport
// clients over TCP on this machine (127.0.0.1, port FileTransport.Port when started), in the
// protocol that FileTransport.cs describes. Disposing it stops it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    public sealed class FileTransportServer : IDisposable
    {
        /// <summary>
        /// The application type names the service in the suite; the stand-in has one port for all.
        /// </summary>
        public FileTransportServer(AppType appType, string directory)
        {
            Root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        private string Root { get; }

        private TcpListener Listener { get; set; }

        public void Start()
        {
            Listener = new TcpListener(IPAddress.Loopback, FileTransport.Port);
            Listener.Start();
            var listener = Listener;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = listener.AcceptTcpClient();
                        Task.Run(() => Serve(client));
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Sends the files of the requested folder and its subfolders. A folder outside the served
        /// one gets no answer (the connection closes), which the client takes as a failure.
        /// </summary>
        private void Serve(TcpClient client)
        {
            using (client)
            {
                var reader = new BinaryReader(client.GetStream());
                var writer = new BinaryWriter(client.GetStream());
                var requested = reader.ReadString().Replace('\\', '/').Trim('/');
                var directory = Path.GetFullPath(Path.Combine(Root, requested)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!directory.StartsWith(Root, StringComparison.Ordinal))
                    return;

                var files = Directory.Exists(directory) ? Directory.GetFiles(directory, "*", SearchOption.AllDirectories) : new string[0];
                writer.Write(files.Length);
                foreach (var file in files)
                {
                    var bytes = File.ReadAllBytes(file);
                    writer.Write(file.Substring(directory.Length).Replace(Path.DirectorySeparatorChar, '/'));
                    writer.Write(bytes.Length);
                    writer.Write(bytes);
                }
                writer.Flush();
            }
        }

        public void Dispose()
        {
            Listener?.Stop();
        }
    }
}
