/*
 * Appends history records to the history database and builds the records of the workstation's own
 * messages. Write and Initialize share the pending queue: while it exists, Write only enqueues the
 * record. Initialize takes the queue, leaving null, and writes what it held, after which every
 * Write goes straight to the database. Each direct write holds the static mutex and closes the
 * database afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Matrix.Common;
using Matrix.Common.Db;
using static Matrix.Common.Db.HistoryDB;

namespace Matrix.Workstation.History
{
    /// <summary>
    /// Writes the records to the history database, and makes the records of the workstation's own
    /// messages: a missing network, node or device shows as "N/A". Records written before
    /// Initialize (the database may not be there yet) wait and are written by it.
    /// </summary>
    internal sealed class HistoryWriter : IDisposable
    {
        /// <summary>
        /// Non-null only until Initialize; its being null is what lets Write reach the database.
        /// </summary>
        private ConcurrentQueue<HistoryRecord> pending = new ConcurrentQueue<HistoryRecord>();

        public HistoryWriter(HistoryDB historyDb)
        {
            HistoryDb = historyDb;
        }

        /// <summary>
        /// Held while a record is written, and by the backup from copying the file to emptying it.
        /// </summary>
        public static Mutex Lock { get; } = new Mutex();

        private HistoryDB HistoryDb { get; }

        /// <summary>Writes the records that waited; from now on each is written at once.</summary>
        public void Initialize()
        {
            // Exchange reads the queue and sets the field to null in one step, so a second
            // Initialize finds null and writes nothing.
            var waiting = Interlocked.Exchange(ref pending, null);
            // Each queued record is passed back to Write, which now sees null and writes it
            // directly.
            while (waiting != null && waiting.TryDequeue(out var record))
                Write(record);
        }

        public void Dispose() => HistoryDb.Dispose();

        /// <summary>Appends the record; the database is closed again after it.</summary>
        public void Write(HistoryRecord record)
        {
            // Read once into a local so the check and the Enqueue use the same queue.
            var waiting = pending;
            if (waiting != null)
            {
                waiting.Enqueue(record);
                return;
            }

            // The mutex is static, so writes from every instance and the backup's copy-and-empty
            // take turns.
            Lock.WaitOne();
            try
            {
                // WHERE 1 = 0 returns no rows, giving an empty recordset with the table's columns
                // on which one new record is built.
                using (var recordset = HistoryDb.GetRecordset($"SELECT * FROM [{HistoryTable.TableName}] WHERE 1 = 0"))
                {
                    recordset.BeginNewRecord();
                    recordset[HistoryTable.TimeLocal] = record.ActualTimeLocal;
                    recordset[HistoryTable.ReceiveTime] = record.ReceivedTime;
                    recordset[HistoryTable.TimeUtc] = record.ActualTimeUtc;
                    recordset[HistoryTable.EventInfo] = record.EventStatus;
                    recordset[HistoryTable.StatusClass] = record.StatusClass;
                    recordset[HistoryTable.CardInfo] = record.CardInfo;
                    recordset[HistoryTable.EventDesc] = record.EventDescription;
                    recordset[HistoryTable.Ack] = record.Acknowledged;
                    recordset[HistoryTable.ActionDesc] = record.ActionDescription;
                    recordset[HistoryTable.AnalogInfo] = record.AnalogInfo;
                    recordset[HistoryTable.NetNum] = record.NetworkNumber;
                    recordset[HistoryTable.NetAlias] = record.NetworkAlias;
                    recordset[HistoryTable.NodeAddr] = record.NodeAddress;
                    recordset[HistoryTable.NodeAlias] = record.NodeAlias;
                    recordset[HistoryTable.NodeType] = record.NodeType;
                    recordset[HistoryTable.PointAddr] = record.DeviceAddress;
                    recordset[HistoryTable.PointAlias] = record.DeviceAlias;
                    recordset[HistoryTable.PointDesc] = record.DeviceDescription;
                    recordset[HistoryTable.PointType] = record.DeviceType;
                    recordset[HistoryTable.Screen] = record.Screen;
                }
            }
            finally
            {
                // Runs even when an assignment throws; the database is closed before the mutex is
                // released, so the next holder finds it closed.
                HistoryDb.Close();
                Lock.ReleaseMutex();
            }
        }

        /// <summary>
        /// Device messages get a single space as event status and the translated N/A as action
        /// description.
        /// </summary>
        public static HistoryRecord CreateSoftwareHistoryRecord(string text, IDevice device) =>
            Create(" ", text, "N/A".Translate(5822), device);

        public static HistoryRecord CreateSoftwareHistoryRecord(string eventDescription, string actionDescription) =>
            Create(" ", eventDescription, actionDescription, null);

        /// <summary>The status fills the record's event status.</summary>
        public static HistoryRecord CreateSmokeControlHistoryRecord(string text, IDevice device, string status) =>
            Create(status, text, "N/A".Translate(5822), device);

        private static HistoryRecord Create(string eventStatus, string eventDescription, string actionDescription, IDevice device)
        {
            // With a null device every fallback applies: network 0 with alias " ", node address,
            // node description and device address N/A, node type "Node Not Defined", empty device
            // texts and "Device Type Unavailable" as the type.
            var notAvailable = "N/A".Translate(5822);
            var node = device?.Node;
            var network = node?.Network;
            var deviceType = device?.DeviceType != null
                ? device.DeviceType.Description.Translate(device.DeviceType.NumDescription)
                : "Device Type Unavailable".Translate(833);
            return new HistoryRecord(DateTime.Now, DateTime.Now, DateTime.UtcNow, eventStatus, "Normal".Translate(1229), eventDescription, actionDescription, false,
                string.Empty, string.Empty, network?.Address ?? 0, network?.Name.DefaultIfEmpty(" ") ?? " ", node?.Address ?? notAvailable,
                node?.Description ?? notAvailable, node?.NodeType?.Name ?? "Node Not Defined", device?.Address ?? notAvailable,
                device?.Description ?? string.Empty, device?.Description ?? string.Empty, deviceType, string.Empty);
        }
    }
}
