/*
 * Holds view data for a status class together with its monitoring-profile statuses. It also
 * provides create, read, update and delete operations for signs. A sign is an output appliance
 * whose AType equals the Id of the app type that MstStatDb returns for 12, and every operation
 * queries that app type again. Existing signs are identified by IP address together with that app
 * type.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using System.Windows.Controls;

namespace Matrix.ConfigurationTool
{
    internal sealed class DbMonitoringProfileStatusClass
    {
        public DbMonitoringProfileStatusClass(DbStatusClass statsuClass, IEnumerable<DbMonitoringProfileStatus> statuses)
        {
            StatusClassNum = statsuClass.StatusClassNum;
            // The description is translated with the class's ResId at construction, so later
            // language changes do not affect it.
            Description = statsuClass.Description.Translate(statsuClass.ResId);
            ResId = statsuClass.ResId;
            Color = statsuClass.Color;
            Statuses = statuses;
        }

        public int StatusClassNum { get; }
        public string Description { get; }
        public int ResId { get; }
        public int Color { get; }
        public IEnumerable<DbMonitoringProfileStatus> Statuses { get; }
    }

    internal sealed class DbMonitoringProfileStatus
    {
        public DbMonitoringProfileStatus(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }
        public string Name { get; }
    }

    internal sealed class SignDatabase
    {
        public SignDatabase(IMatrixDB matrixDb, IMstStatDB mstStatDb)
        {
            MatrixDb = matrixDb;
            MstStatDb = mstStatDb;
        }

        private IMatrixDB MatrixDb { get; }
        private IMstStatDB MstStatDb { get; }

        public AppType GetAppType() => MstStatDb.GetAppType(12);

        public IEnumerable<DbOutputAppliance> GetSigns()
        {
            var appType = GetAppType().Id;
            // ToList runs the filter immediately, so the result does not change if the database is
            // modified afterwards.
            return MatrixDb.GetOutputApplianceList().Where(appliance => appliance.AType == appType).ToList();
        }

        public int Add(string name, string ipAddress)
        {
            var signInfo = new DbOutputAppliance();
            MatrixDb.NewOutputAppliance(ref signInfo, name, ipAddress, GetAppType().Id);
            // OutputKey is read from the appliance that NewOutputAppliance filled by ref.
            return signInfo.OutputKey;
        }

        public void Update(string name, string ipAddress)
        {
            var signInfo = new DbOutputAppliance();
            // When no sign of this app type has the given IP address, nothing changes. Otherwise
            // only the description is rewritten.
            if (!MatrixDb.GetOutputAppliance(ref signInfo, ipAddress, GetAppType().Id)) return;

            signInfo.Description = name;
            MatrixDb.WriteOutputAppliance(ref signInfo);
        }

        public void Delete(string ipAddress)
        {
            var signInfo = new DbOutputAppliance();
            // Deleting an IP address that has no matching sign does nothing.
            if (!MatrixDb.GetOutputAppliance(ref signInfo, ipAddress, GetAppType().Id)) return;

            MatrixDb.DeleteOutputAppliance(ref signInfo);
        }
    }
}
