/*
 * Holds one history row as read-only values, which HistoryDB.ReadRecord fills from the History
 * table. Only SequenceNumber can change after construction, and only from inside the assembly.
 */
using System;

namespace Matrix.Common.Db
{
    /// <summary>A row of the history: an event, command or message as the workstation logged it.</summary>
    public sealed class HistoryRecord
    {
        /// <summary>
        /// The parameter order differs from the property order: the received time comes before the
        /// local time. The sequence number is last and optional, and ReadRecord leaves it at 0 here
        /// and sets it through the initializer.
        /// </summary>
        public HistoryRecord(DateTime receivedTime, DateTime actualTimeLocal, DateTime actualTimeUtc, string eventStatus, string statusClass, string eventDescription,
            string actionDescription, bool acknowledged, string cardInfo, string analogInfo, int networkNumber, string networkAlias,
            string nodeAddress, string nodeAlias, string nodeType, string deviceAddress, string deviceAlias, string deviceDescription, string deviceType, string screen,
            int sequenceNumber = 0)
        {
            SequenceNumber = sequenceNumber;
            ActualTimeLocal = actualTimeLocal;
            ReceivedTime = receivedTime;
            ActualTimeUtc = actualTimeUtc;
            EventStatus = eventStatus;
            StatusClass = statusClass;
            CardInfo = cardInfo;
            EventDescription = eventDescription;
            Acknowledged = acknowledged;
            ActionDescription = actionDescription;
            AnalogInfo = analogInfo;
            NetworkNumber = networkNumber;
            NetworkAlias = networkAlias;
            NodeAddress = nodeAddress;
            NodeAlias = nodeAlias;
            NodeType = nodeType;
            DeviceAddress = deviceAddress;
            DeviceAlias = deviceAlias;
            DeviceDescription = deviceDescription;
            DeviceType = deviceType;
            Screen = screen;
        }

        /// <summary>The record's number in the table (SeqNum), set when it is read back.</summary>
        public int SequenceNumber { get; internal set; }

        /// <summary>
        /// Non-nullable: ReadRecord passes a missing time in the table as default(DateTime), and
        /// the same holds for the other two times.
        /// </summary>
        public DateTime ActualTimeLocal { get; }

        public DateTime ReceivedTime { get; }

        public DateTime ActualTimeUtc { get; }

        /// <summary>The event's status name.</summary>
        public string EventStatus { get; }

        public string StatusClass { get; }

        public string CardInfo { get; }

        public string EventDescription { get; }

        /// <summary>
        /// ReadRecord turns a null Ack in the table into false.
        /// </summary>
        public bool Acknowledged { get; }

        public string ActionDescription { get; }

        public string AnalogInfo { get; }

        /// <summary>
        /// ReadRecord turns a null NetNum into 0.
        /// </summary>
        public int NetworkNumber { get; }

        public string NetworkAlias { get; }

        /// <summary>
        /// Kept as text, and GetDeviceRecordStatistics compares it as text together with
        /// DeviceAddress.
        /// </summary>
        public string NodeAddress { get; }

        public string NodeAlias { get; }

        public string NodeType { get; }

        public string DeviceAddress { get; }

        public string DeviceAlias { get; }

        public string DeviceDescription { get; }

        public string DeviceType { get; }

        /// <summary>The path of the screen that shows the device.</summary>
        public string Screen { get; }
    }
}
