namespace Matrix.ConfigurationTool
{
    using System.Collections.Generic;

    using Matrix.Common;

    /// <summary>
    /// Reads the plugin file.
    /// </summary>
    internal interface IPluginFileReader
    {
        /// <summary>
        /// Gets the device actions of the specified node type, device type.
        /// </summary>
        /// <param name="nodeTypeId">The node type Id.</param>
        /// <param name="deviceTypeId">The device type Id.</param>
        /// <returns>The list of device actions.</returns>
        IEnumerable<PluginMenuItem> GetDeviceActions(int nodeTypeId, int deviceTypeId);
    }
}
