// Stand-in: the client of the workstations' file transfer. It copies a folder, with its
// subfolders, from the FileTransportServer at the given address. Its protocol is its own: the
// client sends the remote folder (a BinaryWriter string, relative to the served folder, \ or /
// separated); the server answers an Int32 file count, then per file its relative path (/
// separated), an Int32 length and the bytes. A folder the server lacks is sent as no files.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    public sealed class FileTransport
    {
        /// <summary>
        /// The port that servers listen on and clients connect to, unless a client is given one;
        /// tests set it so that they don't clash.
        /// </summary>
        public static int Port { get; set; } = 47100;

        /// <summary>
        /// The application type names the remote service in the suite; the stand-in has one port
        /// for all (port null: Port).
        /// </summary>
        public FileTransport(byte[] ipAddress, AppType appType, int? port = null)
        {
            IpAddress = ipAddress;
            ClientPort = port;
        }

        public event EventHandler<FileTransportProgressEventArgs> ProgressChanged;

        private byte[] IpAddress { get; }

        private int? ClientPort { get; }

        /// <summary>
        /// Copies the remote folder into the local one, raising ProgressChanged after each file;
        /// false, and no exception, when the server can't be reached or the transfer breaks off.
        /// </summary>
        public bool GetDirectory(string remoteDirectory, string localDirectory)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect(new IPAddress(IpAddress), ClientPort ?? Port);
                    var reader = new BinaryReader(client.GetStream());
                    var writer = new BinaryWriter(client.GetStream());
                    writer.Write(remoteDirectory ?? string.Empty);
                    writer.Flush();

                    var count = reader.ReadInt32();
                    Directory.CreateDirectory(localDirectory);
                    for (var i = 0; i < count; i++)
                    {
                        var path = Path.Combine(localDirectory, reader.ReadString().Replace('/', Path.DirectorySeparatorChar));
                        var length = reader.ReadInt32();
                        var bytes = reader.ReadBytes(length);
                        if (bytes.Length != length)
                            throw new EndOfStreamException();

                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        File.WriteAllBytes(path, bytes);
                        ProgressChanged?.Invoke(this, new FileTransportProgressEventArgs((i + 1) * 100 / count));
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public sealed class FileTransportProgressEventArgs : EventArgs
    {
        public FileTransportProgressEventArgs(int percentComplete)
        {
            PercentComplete = percentComplete;
        }

        public int PercentComplete { get; }
    }
}
