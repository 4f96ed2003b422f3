/*
 * Wraps the configuration and static databases behind plain methods for networks, nodes, devices,
 * icons and icon placements. List queries are copied into lists before returning. The
 * ref-parameter lookups of IMatrixDB are hidden by creating the target object locally and
 * returning it or its key.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class SystemDatabase
    {
        #region Constructors

        public SystemDatabase(IMatrixDB matrixDb, IMstStatDB mstStatDb)
        {
            this.MatrixDb = matrixDb;
            this.MstStatDb = mstStatDb;
        }

        #endregion

        #region Properties

        private IMatrixDB MatrixDb { get; }

        private IMstStatDB MstStatDb { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Network number 1 is left out of every network list, and therefore out of the
        /// parameterless GetNodes as well.
        /// </summary>
        public IEnumerable<DbNetwork> GetNetworks() => this.MatrixDb.GetNetworkList()
                                                           .ToList()
                                                           .Where(n => n.NetworkNum != 1)
                                                           .ToList();


        public IEnumerable<DbNode> GetNodes(int network) => this.MatrixDb.GetNodeList(network).ToList();

        public IEnumerable<DbDevice> GetDevices() => this.MatrixDb.GetDeviceList().ToList();

        public IEnumerable<DbDeviceIcon> GetDeviceIcons() => this.MatrixDb.GetDeviceIconList().ToList();

        public IEnumerable<DbDeviceIcon> GetDeviceIcons(int network, string node, string address) =>
            this.MatrixDb.GetDeviceIconListByDevice(network, node, address).ToList();

        public IEnumerable<DeviceType> GetDeviceTypes() => this.MstStatDb.GetDeviceTypes();

        public IEnumerable<DbIconScreen> GetIconScreens(int iconId) =>
            this.MatrixDb.GetIconScreenListByIcon(iconId).ToList();

        /// <summary>
        /// An iterator: no query runs until enumeration, and each enumeration re-reads the networks
        /// and then the nodes of each one in turn.
        /// </summary>
        public IEnumerable<DbNode> GetNodes()
        {
            foreach (var network in this.GetNetworks())
            {
                foreach (var node in this.GetNodes(network.NetworkNum))
                {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// The icon is created first because NewIcon fills IconKey, which the screen placement and
        /// the device link both need. The returned key identifies the new icon.
        /// </summary>
        public int CreateIcon(string filePath, double height, double width, double top, double left, int screenId, int network, string node, string address)
        {
            DbIcon iconObject = new DbIcon();
            DbIconScreen iconScreenObject = new DbIconScreen();
            DbDeviceIcon deviceIconObject = new DbDeviceIcon();

            // The icon is created with the file path, an empty string and zeros for the remaining
            // values.
            this.MatrixDb.NewIcon(ref iconObject, filePath, String.Empty, 0, 0, 0, 0, 0, 0);
            this.MatrixDb.NewIconScreen(
                ref iconScreenObject,
                iconObject.IconKey,
                screenId,
                height,
                width,
                top,
                left);

            this.MatrixDb.NewDeviceIcon(
                ref deviceIconObject,
                iconObject.IconKey,
                network,
                node,
                address);

            return iconObject.IconKey;
        }

        public bool HasDevice(int network, string node, string address)
        {
            DbDevice deviceObject = new DbDevice();

            // Returns the lookup's own found/not-found result and discards the device object.
            return this.MatrixDb.GetDevice(ref deviceObject, network, node, address);
        }

        public DbDevice GetDevice(int network, string node, string address)
        {
            DbDevice deviceObject = new DbDevice();

            // The lookup result is ignored, so a device that is not found comes back as the
            // freshly constructed DbDevice; use HasDevice to check for existence.
            this.MatrixDb.GetDevice(ref deviceObject, network, node, address);

            return deviceObject;
        }

        public string GetDeviceKey(int network, string node, string address)
        {
            DbDevice deviceObject = new DbDevice();

            this.MatrixDb.GetDevice(ref deviceObject, network, node, address);

            // The key is read from whatever the lookup left in the object.
            return this.MatrixDb.GetDeviceKey(ref deviceObject);
        }

        public void WriteIconScreen(int iconId, int screenId, double height, double width, double top, double left)
        {
            DbIconScreen iconScreenObject = new DbIconScreen();

            // The new size and position are copied only when an existing placement for this icon
            // and screen is found; the write call below runs in both cases.
            if (this.MatrixDb.GetIconScreen(ref iconScreenObject, iconId, screenId))
            {
                iconScreenObject.Height = height;
                iconScreenObject.Width = width;
                iconScreenObject.Top = top;
                iconScreenObject.Left = left;
            }

            this.MatrixDb.WriteIconScreen(ref iconScreenObject);
        }

        public void MoveIconScreen(int iconId, int currentScreenId, int newScreenId)
        {
            DbIconScreen iconScreenObject = new DbIconScreen();

            // Nothing is moved when the icon has no placement on the current screen.
            if (this.MatrixDb.GetIconScreen(ref iconScreenObject, iconId, currentScreenId))
            {
                this.MatrixDb.MoveIconScreen(ref iconScreenObject, newScreenId);
            }
        }

        #endregion
    }
}
