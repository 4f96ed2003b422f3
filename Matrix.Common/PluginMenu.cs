using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    /// <summary>
    /// The command menu of a node type, read from its plug-in file (AppName.cfg): a [section] per
    /// item, each with key=value lines; the lines before the first section are the menu's own. A
    /// missing file is an empty menu.
    /// </summary>
    public sealed class PluginMenu : IEnumerable<PluginMenuItem>, IDisposable
    {
        private readonly List<PluginMenuItem> items = new List<PluginMenuItem>();
        private readonly Dictionary<string, string> menuValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public PluginMenu(string fileName)
        {
            if (!File.Exists(fileName))
                return;

            var values = menuValues;
            foreach (var line in File.ReadAllLines(fileName).Select(l => l.Trim()))
            {
                var index = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    items.Add(new PluginMenuItem(values));
                }
                else if (index > 0)
                    values[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
            }
        }

        /// <summary>The application that the menu's application items start (ApplicationName=).</summary>
        public string ApplicationName => menuValues.GetValueOrDefault("ApplicationName", string.Empty);

        public IEnumerator<PluginMenuItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            items.Clear();
        }
    }

    public sealed class PluginMenuItem
    {
        internal PluginMenuItem(IDictionary<string, string> values)
        {
            Values = values;
        }

        private IDictionary<string, string> Values { get; }

        /// <summary>The menu text (Name=), which also names the command.</summary>
        public string Name => Values.GetValueOrDefault("Name", string.Empty);

        /// <summary>The command sent to the panel (CommandId=), 0 when the item has none.</summary>
        public int CommandId => int.Parse(Values.GetValueOrDefault("CommandId", "0"), CultureInfo.InvariantCulture);

        /// <summary>
        /// An item that starts a program (Application=1) rather than sending a command.
        /// </summary>
        public bool IsApplication => Values.GetValueOrDefault("Application", "0") == "1";

        /// <summary>The operator confirms the command before it is sent (Confirm=1).</summary>
        public bool IsConfirmed => Values.GetValueOrDefault("Confirm", "0") == "1";

        /// <summary>The user security bits that the command needs (UserSecurity=), 0 when none.</summary>
        public int UserSecurity => int.Parse(Values.GetValueOrDefault("UserSecurity", "0"), CultureInfo.InvariantCulture);

        /// <summary>The item is offered in mass notification mode too (MassNotification=1).</summary>
        public bool IsAllowedInMassNotification => Values.GetValueOrDefault("MassNotification", "0") == "1";

        /// <summary>
        /// Whether the item is offered to the application type: AppTypes lists the type numbers,
        /// comma separated; without it the item is offered to every type.
        /// </summary>
        public bool IsAllowed(AppType appType) => IsListed("AppTypes", (int)appType);

        /// <summary>
        /// Whether the item is offered for the device type: DeviceTypes lists the types, comma
        /// separated; without it the item is offered for every type.
        /// </summary>
        public bool IsAllowed(int deviceTypeId) => IsListed("DeviceTypes", deviceTypeId);

        /// <summary>
        /// Sends the command to a device through the client of the kernel handle: a user message
        /// whose action is CommandId, with the node, its type, the device, and the status and state
        /// of the event behind the command. Nothing is sent through a handle of no client.
        /// </summary>
        public void Execute(IntPtr clientHandle, uint network, string node, int nodeType, string device, int status, int state) =>
            Send(clientHandle, false, network, node, nodeType, device, status, state);

        /// <summary>
        /// Sends the opposite of the command (sub code 1), as Execute does.
        /// </summary>
        public void ExecuteInverse(IntPtr clientHandle, uint network, string node, int nodeType, string device, int status, int state) =>
            Send(clientHandle, true, network, node, nodeType, device, status, state);

        private void Send(IntPtr clientHandle, bool inverse, uint network, string node, int nodeType, string device, int status, int state)
        {
            using (var writer = new MatrixTcpProtocolWriter(ProtEnumMsgCode.MsgUser, inverse ? 1 : 0, CommandId, 0))
            {
                writer.AppendUnicode(node);
                writer.AppendBitField(nodeType);
                writer.AppendUnicode(device);
                writer.AppendBitField(status);
                writer.AppendBitField(state);
                Client.FromHandle(clientHandle)?.Send((int)network, writer.Handle, Name, 0);
            }
        }

        private bool IsListed(string key, int id)
        {
            var ids = Values.GetValueOrDefault(key, null);
            return ids == null || ids.Split(',').Any(listed => listed.Trim() == id.ToString(CultureInfo.InvariantCulture));
        }
    }
}
