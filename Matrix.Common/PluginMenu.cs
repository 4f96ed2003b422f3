using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Matrix.Common
{
    /// <summary>
    /// The command menu of a node type, read from its plug-in file (AppName.cfg): a [section] per
    /// item, each with key=value lines. A missing file is an empty menu.
    /// </summary>
    public sealed class PluginMenu : IEnumerable<PluginMenuItem>, IDisposable
    {
        private readonly List<PluginMenuItem> items = new List<PluginMenuItem>();

        public PluginMenu(string fileName)
        {
            if (!File.Exists(fileName))
                return;

            Dictionary<string, string> values = null;
            foreach (var line in File.ReadAllLines(fileName).Select(l => l.Trim()))
            {
                var index = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    items.Add(new PluginMenuItem(values));
                }
                else if (values != null && index > 0)
                    values[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
            }
        }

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

        /// <summary>
        /// Whether the item is offered for the device type: DeviceTypes lists the types, comma
        /// separated; without it the item is offered for every type.
        /// </summary>
        public bool IsAllowed(int deviceTypeId)
        {
            var deviceTypes = Values.GetValueOrDefault("DeviceTypes", null);
            return deviceTypes == null || deviceTypes.Split(',').Any(type => type.Trim() == deviceTypeId.ToString(CultureInfo.InvariantCulture));
        }
    }
}
