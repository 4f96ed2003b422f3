/*
 * Writes test-monitoring and smoke-control changes to the live system's database and keeps the
 * in-memory data cache in step with them. Each database method opens its own MatrixDb on the live
 * database file inside a using block, so the connection lasts for that one call only. Test
 * monitoring works through exclusions: a monitored node has its exclusion removed and an
 * unmonitored node gets one added under the test-monitoring profile. After the exclusions change,
 * the profile is reloaded into the cache from the same open database. Smoke-control commands are
 * written to the database first and then added to the cache.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.ViewModels;
using System;
using System.Globalization;
using System.Linq;

namespace Matrix.Workstation
{
    sealed class MatrixDataUpdate
    {
        public MatrixDataUpdate(DataModule data)
        {
            Data = data;
        }

        DataModule Data { get; set; }

        public void UpdateTestMonitoringContactDetails(TestMonitoringContactDetails ContactDetails)
        {
            Data.WorkstationData.UpdateTestMonitoringContactDetails(ContactDetails);
        }

        /// <summary>
        /// Resets test monitoring to a blank state. First every cached node is excluded, then the
        /// stored contact details are emptied and written back. StartTime is set to the current
        /// time rather than cleared.
        /// </summary>
        public void ClearExistingTestMonitoringConfiguration()
        {
            ClearTestMonitoringNodes();
            // The contact-details object held by WorkstationData is changed in place and then
            // passed back to UpdateTestMonitoringContactDetails.
            var contactDetails = Data.WorkstationData.TestMonitoringConfigContactDetails;
            contactDetails.ContactNo = null;
            contactDetails.Description = null;
            contactDetails.EmailID = null;
            contactDetails.TimeOut = 0;
            contactDetails.UserName = null;
            contactDetails.StartTime = DateTime.Now;
            contactDetails.UserID = 0;
            UpdateTestMonitoringContactDetails(contactDetails);
        }

        /// <summary>
        /// Ensures a smoke-control node exists for the arguments 1 and SmokeControlNodeAddress. If
        /// GetNode finds one, the record it filled through ref gets the standard description and
        /// node type 179 and is written back. Otherwise a new node is created with those same
        /// values.
        /// </summary>
        public void AddDefaultSystemNode()
        {
            using (var wsMatrixDb = new MatrixDb(Data.MatrixFileSystem.LiveSystem.MatrixDbFile))
            {
                DbNode node = default(DbNode);
                if (wsMatrixDb.GetNode(ref node, 1, MatrixDb.SmokeControlNodeAddress))
                {
                    node.Description = MatrixDb.SmokeControlNodeDescription;
                    node.NodeType = 179;
                    wsMatrixDb.WriteNode(ref node);
                }
                else
                {
                    wsMatrixDb.NewNode(ref node, 1, MatrixDb.SmokeControlNodeAddress, MatrixDb.SmokeControlNodeDescription,
                        179);
                }
            }
        }

        /// <summary>
        /// Excludes every node in every cached network from the test-monitoring profile. The
        /// exclusions listed in the cached profile are deleted first, then one exclusion is added
        /// per node.
        /// </summary>
        public void ClearTestMonitoringNodes()
        {
            var testMonitoringProfileId = Data.WorkstationData.TestMonitoringProfileId;

            using (var matrixDB = new MatrixDb(Data.MatrixFileSystem.LiveSystem.MatrixDbFile))
            {
                foreach (var excludedNode in
                    Data.MatrixDataCache.TestMonitoringProfile.NodeExclusions)
                {
                    matrixDB.DeleteExclusion(testMonitoringProfileId, excludedNode.Network.Address,
                        excludedNode.Address);
                }
                Data.MatrixDataCache.Networks.SelectMany(network => network.Nodes).ForEach(
                    node =>
                        matrixDB.AddExclusion(testMonitoringProfileId,
                            node.Network.Address, node.Address));
                // Reloading through the still-open matrixDB lets the cache pick up the rows just
                // written, so it has to happen inside the using block.
                Data.MatrixDataCache.LoadMonitoringProfile(matrixDB);
            }
        }

        /// <summary>
        /// Applies a user's per-node choices from the view models. All deletes for monitored nodes
        /// run before any adds for unmonitored nodes. The contact details are then saved and the
        /// profile is reloaded while the database is still open.
        /// </summary>
        public void UpdateTestMonitoringConfiguration(
            System.Collections.Generic.IEnumerable<TestMonitoredNetworkViewModel> Networks,
            int TestMonitoringProfileId,
            TestMonitoringContactDetails ContactDetails)
        {
            using (var matrixDB = new MatrixDb(Data.MatrixFileSystem.LiveSystem.MatrixDbFile))
            {
                Networks.SelectMany(network => network.Nodes)
                    .Where(node => node.IsMonitored)
                    .ForEach(
                        node =>
                        {
                            matrixDB.DeleteExclusion(TestMonitoringProfileId, node.NodeId,
                                node.Name);
                        });
                Networks.SelectMany(network => network.Nodes)
                    .Where(node => !node.IsMonitored)
                    .ForEach(
                        node =>
                        {
                            matrixDB.AddExclusion(TestMonitoringProfileId, node.NodeId, node.Name);
                        });

                UpdateTestMonitoringContactDetails(ContactDetails);
                Data.MatrixDataCache.LoadMonitoringProfile(matrixDB);
            }
        }

        /// <summary>
        /// Records the last command sent to a smoke-control device together with the current local
        /// time. The time is stored as text in an invariant-culture 12-hour format, so 14:07:09 is
        /// written as 02:07:09 PM after the day, month abbreviation and year.
        /// </summary>
        public void SaveSmokeControlExecutionCommand(SmokeControlDeviceCommand command)
        {
            var format = "dd MMM yyyy hh:mm:ss tt";
            var dateTime = DateTime.Now;

            using (var wsMatrixDb = new MatrixDb(Data.MatrixFileSystem.LiveSystem.MatrixDbFile))
            {
                DbSmokeControlDeviceCommand dbSmokeControlDeviceCommand = default(DbSmokeControlDeviceCommand);
                dbSmokeControlDeviceCommand.DeviceId = command.DeviceID;
                dbSmokeControlDeviceCommand.LastCommand = command.LastCommand;
                dbSmokeControlDeviceCommand.LastCommandTime = dateTime.ToString(format, System.Globalization.CultureInfo.InvariantCulture);

                // The cache decides between insert and update: if a command for this DeviceID is
                // already cached, the row is overwritten; otherwise a new row is created. This
                // choice is only correct while the cache agrees with the database.
                if (Data.MatrixDataCache.GetSmokeControlDeviceCommands.Any(c => c.DeviceID == command.DeviceID))
                {
                    wsMatrixDb.WriteSmokeControlDeviceCommand(ref dbSmokeControlDeviceCommand);
                }
                else
                {
                    wsMatrixDb.SmokeControlDeviceCommandNew(ref dbSmokeControlDeviceCommand, (uint)dbSmokeControlDeviceCommand.DeviceId,
                         (uint)dbSmokeControlDeviceCommand.LastCommand, dbSmokeControlDeviceCommand.LastCommandTime);
                }

                // The cache entry carries the DateTime value itself, not the formatted text that
                // was written to the database.
                var smokeControlDeviceCommand = new SmokeControlDeviceCommand
                {
                    DeviceID = dbSmokeControlDeviceCommand.DeviceId,
                    LastCommand = dbSmokeControlDeviceCommand.LastCommand,
                    LastCommandTime = dateTime
                };
                Data.MatrixDataCache.AddSmokeControlDeviceCommand(smokeControlDeviceCommand);
            }
        }

        /// <summary>
        /// Stores an expiry of now plus SCSTimeOut hours, in the same text format as the command
        /// times. For example, SCSTimeOut 2 at 09:30:00 AM gives 11:30:00 AM. The write is made
        /// unconditionally, with no insert-or-update check.
        /// </summary>
        public void UpdateSmokeControlDeviceExpiryTime(SmokeControlTimeOutDevices smokeControlTimeOutDevices)
        {
            var format = "dd MMM yyyy hh:mm:ss tt";
            using (var wsMatrixDb = new MatrixDb(Data.MatrixFileSystem.LiveSystem.MatrixDbFile))
            {
                DbSmokeControlDeviceTimeOut dbSmokeControlDeviceTimeOut = default(DbSmokeControlDeviceTimeOut);
                dbSmokeControlDeviceTimeOut.DeviceID = smokeControlTimeOutDevices.DeviceID;
                dbSmokeControlDeviceTimeOut.SCSTimeOut = smokeControlTimeOutDevices.SCSTimeOut;
                var dateTime = DateTime.Now;
                dateTime = dateTime.AddHours(smokeControlTimeOutDevices.SCSTimeOut);
                dbSmokeControlDeviceTimeOut.Expiry = dateTime.ToString(format, System.Globalization.CultureInfo.InvariantCulture);

                wsMatrixDb.WriteSmokeControlTimeOutDevice(ref dbSmokeControlDeviceTimeOut);
            }
        }
    }
}
