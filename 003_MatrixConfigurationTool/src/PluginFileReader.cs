using Matrix.Common;
using Matrix.Common.Db;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Handles reading plugin files
    /// </summary>
    /// <seealso cref="Matrix.ConfigurationTool.IPluginFileReader" />
    internal sealed class PluginFileReader : IPluginFileReader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PluginFileReader"/> class.
        /// </summary>
        /// <param name="mstStatDb">A connection to the MST database.</param>
        /// <param name="fileSystem">The file system.</param>
        public PluginFileReader(IMstStatDB mstStatDb, IMatrixFileSystem fileSystem)
        {
            MstStatDb = mstStatDb;
            FileSystem = fileSystem;
        }

        /// <summary>
        /// Gets the MST database.
        /// </summary>
        private IMstStatDB MstStatDb { get; }

        /// <summary>
        /// Gets the file system.
        /// </summary>
        private IMatrixFileSystem FileSystem { get; }

        /// <summary>
        /// Gets the device actions.
        /// </summary>
        /// <param name="nodeTypeId">The node type identifier.</param>
        /// <param name="deviceTypeId">The device type identifier.</param>
        /// <returns>A list of <see cref="PluginMenuItem"/></returns>
        public IEnumerable<PluginMenuItem> GetDeviceActions(int nodeTypeId, int deviceTypeId)
        {
            var nodeType = MstStatDb.GetNodeType(nodeTypeId);
            // Returns nothing for an unknown, undefined or unavailable type, so callers get an
            // empty list instead of an error.
            if (nodeType != null && nodeTypeId != NodeType.Undefined && deviceTypeId != DeviceType.DeviceTypeUnavailable)
            {
                // The menu file is named after the node type's application; it is disposed when
                // enumeration ends or is abandoned, since this is an iterator.
                using (var pluginMenu = new PluginMenu(FileSystem.CreatePath(FileSystem.Applications.PlugInFileDirectory, $"{nodeType.AppName}.cfg")))
                {
                    // Items that launch an application, and items not allowed for this device
                    // type, are left out.
                    foreach (var menuItem in pluginMenu.Where(menuItem => menuItem.IsAllowed(deviceTypeId) && !menuItem.IsApplication))
                    {
                        yield return menuItem;
                    }
                }
            }
        }
    }
}
