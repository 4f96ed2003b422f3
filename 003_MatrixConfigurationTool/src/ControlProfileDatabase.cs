using Matrix.Common;
using Matrix.Common.Db;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Methods to access the current control profiles
    /// </summary>
    internal sealed class ControlProfileDatabase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlProfileDatabase"/> class.
        /// </summary>
        /// <param name="matrixDb">The matrix db.</param>
        /// <param name="mstStatDb">The MST stat database access.</param>
        public ControlProfileDatabase(IMatrixDB matrixDb, IMstStatDB mstStatDb)
        {
            MatrixDb = matrixDb;
            MstStatDb = mstStatDb;
        }

        /// <summary>
        /// Gets the matrix database.
        /// </summary>
        private IMatrixDB MatrixDb { get; }

        /// <summary>
        /// Gets the MST database access.
        /// </summary>
        private IMstStatDB MstStatDb { get; }

        /// <summary>
        /// Gets the control profiles.
        /// </summary>
        public IEnumerable<DbControlProfile> GetControlProfiles()
        {
            // Copied into a list so the result does not depend on the database staying unchanged
            // while it is read.
            return MatrixDb.GetControlProfileList().ToList();
        }

        /// <summary>
        /// Gets the networks and nodes.
        /// </summary>
        public IEnumerable<DbControlProfileNetwork> GetNetworksAndNodes()
        {
            // Network number 1 is left out of the list offered for control profiles.
            return MatrixDb
                .GetNetworkList()
                .ToList()
                .Where(
                    network => network.NetworkNum != 1)
                .Select(
                    network =>
                    {
                        // Nodes of type 0 are excluded; the node list is queried again each time
                        // the result is enumerated, because the Select is lazy.
                        var nodes = MatrixDb
                            .GetNodeList(network.NetworkNum)
                            .ToList()
                            .Where(node => node.NodeType != 0)
                            .Select(node => new DbControlProfileNetworkNode(node.NetworkNum, node.Address, node.Description, MstStatDb.GetNodeType(node.NodeType)?.Name));

                        return new DbControlProfileNetwork(network.NetworkNum, network.Description, nodes);
                    });
        }

        /// <summary>
        /// Adds the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        public int Add(string name)
        {
            DbControlProfile record = default(DbControlProfile);
            MatrixDb.NewControlProfile(ref record, name);
            // The key is read from the row filled in by the insert.
            return record.ControlProfileKey;
        }

        /// <summary>
        /// Updates the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="name">The name.</param>
        public void Update(int id, string name)
        {
            DbControlProfile record = default(DbControlProfile);
            if (MatrixDb.GetControlProfile(ref record, id))
            {
                // Writes only when the name really changed, avoiding a needless database write.
                if (record.Description != name)
                {
                    record.Description = name;
                    MatrixDb.WriteControlProfile(ref record);
                }
            }
        }

        /// <summary>
        /// Determines whether the database has a control profile node mapping for the specified network and node.
        /// </summary>
        /// <param name="controlProfileId">The control profile identifier.</param>
        /// <param name="network">The network.</param>
        /// <param name="node">The node.</param>
        /// <returns><c>true</c> if the database has the node mapping, otherwise <c>false</c>.</returns>
        public bool HasControlProfileNode(int controlProfileId, int network, string node)
        {
            DbControlProfileNode record = default(DbControlProfileNode);
            // The record is used only as a lookup buffer; just the found result is returned.
            return MatrixDb.GetControlProfileNode(ref record, controlProfileId, network, node);
        }

        /// <summary>
        /// Deletes the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public void Delete(int id)
        {
            DbControlProfile record = default(DbControlProfile);
            // A missing profile is ignored, as with delete elsewhere in this class.
            if (MatrixDb.GetControlProfile(ref record, id))
            {
                MatrixDb.DeleteControlProfile(ref record);
            }
        }

        /// <summary>
        /// Adds the specified network and node.
        /// </summary>
        /// <param name="controlProfileId">The control profile identifier.</param>
        /// <param name="network">The network.</param>
        /// <param name="node">The node.</param>
        public void AddNode(int controlProfileId, int network, string node)
        {
            DbControlProfileNode record = default(DbControlProfileNode);
            // Checked first so adding the same network and node twice leaves a single mapping.
            if (!MatrixDb.GetControlProfileNode(ref record, controlProfileId, network, node))
            {
                MatrixDb.NewControlProfileNode(ref record, controlProfileId, network, node);
            }
        }

        /// <summary>
        /// Deletes the specified network and node.
        /// </summary>
        /// <param name="controlProfileId">The control profile identifier.</param>
        /// <param name="network">The network.</param>
        /// <param name="node">The node.</param>
        public void DeleteNode(int controlProfileId, int network, string node)
        {
            DbControlProfileNode record = default(DbControlProfileNode);
            // Removing a mapping that does not exist does nothing.
            if (MatrixDb.GetControlProfileNode(ref record, controlProfileId, network, node))
            {
                MatrixDb.DeleteControlProfileNode(ref record);
            }
        }
    }
}
