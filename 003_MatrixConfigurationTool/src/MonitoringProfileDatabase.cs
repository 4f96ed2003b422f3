using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Methods to access the monitoring profiles. A profile is stored as exclusions: its
    /// assignments name the nodes and the statuses that it leaves out, and everything else is in it.
    /// </summary>
    internal sealed class MonitoringProfileDatabase
    {
        /// <summary>
        /// The system mode and the workstation are taken as the window passes them; what is read
        /// and written here does not depend on them.
        /// </summary>
        public MonitoringProfileDatabase(IMatrixDB matrixDb, IMstStatDB mstStatDb, int systemMode, WorkstationInfo workstationInfo)
        {
            MatrixDb = matrixDb;
            MstStatDb = mstStatDb;
        }

        private IMatrixDB MatrixDb { get; }

        private IMstStatDB MstStatDb { get; }

        /// <summary>
        /// The networks other than the site (1) with their nodes of a known type.
        /// </summary>
        public IEnumerable<DbMonitoringProfileNetwork> GetNetworksAndNodes()
        {
            return MatrixDb.GetNetworkList().ToList()
                .Where(network => network.NetworkNum != 1)
                .Select(network => new DbMonitoringProfileNetwork(
                    network.NetworkNum,
                    network.Description,
                    MatrixDb.GetNodeList(network.NetworkNum).ToList()
                        .Where(node => node.NodeType != 0)
                        .Select(node => new DbMonitoringProfileNetworkNode(node.Address, node.Description, MstStatDb.GetNodeType(node.NodeType)?.Name))
                        .ToList()))
                .ToList();
        }

        /// <summary>
        /// The status classes, each with the statuses of the catalog that belong to it.
        /// </summary>
        public IEnumerable<DbMonitoringProfileStatusClass> GetStatusClasses()
        {
            var statuses = MstStatDb.GetStatuses().ToList();
            return MatrixDb.GetStatusClassList().ToList()
                .Select(statusClass => new DbMonitoringProfileStatusClass(
                    statusClass,
                    statuses.Where(status => status.StatusClass == statusClass.StatusClassNum)
                        .Select(status => new DbMonitoringProfileStatus(status.Id, status.OffNormalName.Translate(status.NumOffNormal)))
                        .ToList()))
                .ToList();
        }

        public IEnumerable<DbMonitoringProfile> GetMonitoringProfiles()
        {
            return MatrixDb.GetMonitoringProfileList().ToList();
        }

        public int Add(string name)
        {
            var record = default(DbMonitoringProfile);
            MatrixDb.NewMonitoringProfile(ref record, name);
            return record.MonitoringProfileKey;
        }

        public void Update(int id, string name)
        {
            var record = default(DbMonitoringProfile);
            if (MatrixDb.GetMonitoringProfile(ref record, id) && record.Description != name)
            {
                record.Description = name;
                MatrixDb.WriteMonitoringProfile(ref record);
            }
        }

        /// <summary>
        /// Deletes the profile with its exclusions; a missing profile is ignored.
        /// </summary>
        public void Delete(int id)
        {
            var record = default(DbMonitoringProfile);
            if (MatrixDb.GetMonitoringProfile(ref record, id))
            {
                MatrixDb.DeleteMonitoringProfile(ref record);
            }
        }

        /// <summary>
        /// Whether the node is in the profile, that is, not left out by an assignment.
        /// </summary>
        public bool HasAssignment(int monitoringProfileId, int network, string node)
        {
            return !MatrixDb.GetMonitoringProfileAssignmentList(monitoringProfileId).Any(a => a.NetworkNum == network && a.NodeAddress == node);
        }

        /// <summary>
        /// Whether the status is in the profile, that is, not left out by an assignment.
        /// </summary>
        public bool HasAssignment(int monitoringProfileId, int status)
        {
            return !MatrixDb.GetMonitoringProfileStatusAssignmentList(monitoringProfileId).Any(a => a.Status == status);
        }

        /// <summary>
        /// Leaves the node out; an exclusion that exists is kept once.
        /// </summary>
        public void AddExclusion(int monitoringProfileId, int network, string node)
        {
            var record = default(DbMonitoringProfileAssignment);
            if (HasAssignment(monitoringProfileId, network, node))
            {
                MatrixDb.NewMonitoringProfileAssignment(ref record, monitoringProfileId, 0, network, node);
            }
        }

        public void AddExclusion(int monitoringProfileId, int status)
        {
            var record = default(DbMonitoringProfileAssignment);
            if (HasAssignment(monitoringProfileId, status))
            {
                MatrixDb.NewMonitoringProfileStatusAssignment(ref record, monitoringProfileId, status);
            }
        }

        /// <summary>
        /// Takes the node back into the profile; with no exclusion nothing changes.
        /// </summary>
        public void DeleteExclusion(int monitoringProfileId, int network, string node)
        {
            var record = new DbMonitoringProfileAssignment { MonitoringProfileKey = monitoringProfileId, NetworkNum = network, NodeAddress = node };
            MatrixDb.DeleteMonitoringProfileAssignment(ref record);
        }

        public void DeleteExclusion(int monitoringProfileId, int status)
        {
            var record = new DbMonitoringProfileAssignment { MonitoringProfileKey = monitoringProfileId, Status = status };
            MatrixDb.DeleteMonitoringProfileAssignment(ref record);
        }
    }
}
