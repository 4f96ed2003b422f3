/*
 * Read-only display row for one history record. The public constructor copies the stored record's
 * fields under the grid's column names and resolves the status-class colour. A single shared Empty
 * instance, built through the private constructor, keeps default values with IsLoaded false, so
 * callers can tell an unloaded row from a loaded one.
 */
using System;
using System.Windows.Media;
using Matrix.Common.Db;

namespace Matrix.Workstation.History.Database
{
    internal sealed class HistoryRecordViewModel
    {
        /// <summary>
        /// Runs once, before the first use of the type, so every caller shares the same Empty
        /// object.
        /// </summary>
        static HistoryRecordViewModel()
        {
            HistoryRecordViewModel.Empty = new HistoryRecordViewModel();
        }

        private HistoryRecordViewModel()
        {
        }

        /// <summary>
        /// Several names change on the way in: DeviceAddress becomes PointAddress, EventStatus
        /// becomes EventInfo, and ActualTimeLocal becomes Time. A null statusClass gives white
        /// instead of a configured colour.
        /// </summary>
        public HistoryRecordViewModel(HistoryRecord model, StatusClass statusClass)
        {
            this.AckState = model.Acknowledged;
            this.ActionDescription = model.ActionDescription;
            this.Time = model.ActualTimeLocal;
            this.TimeUtc = model.ActualTimeUtc;
            this.AnalogInfo = model.AnalogInfo;
            this.CardInfo = model.CardInfo;
            this.EventDescription = model.EventDescription;
            this.EventInfo = model.EventStatus;
            this.NetAlias = model.NetworkAlias;
            this.NetNum = model.NetworkNumber;
            this.NodeAddress = model.NodeAddress;
            this.NodeAlias = model.NodeAlias;
            this.NodeType = model.NodeType;
            this.PointAddress = model.DeviceAddress;
            this.PointAlias = model.DeviceAlias;
            this.PointDescription = model.DeviceDescription;
            this.PointType = model.DeviceType;
            this.ReceiveTimeLocal = model.ReceivedTime;
            this.SeqNo = model.SequenceNumber;
            this.StatusClass = model.StatusClass;
            this.Screen = model.Screen;
            this.StatusClassColor = statusClass != null ? statusClass.Color.ToColor() : Colors.White;
            this.IsLoaded = true;
        }

        public static HistoryRecordViewModel Empty { get; }

        public DateTime ReceiveTimeLocal { get; }

        public DateTime Time { get; }

        public DateTime TimeUtc { get; }

        public string EventInfo { get; }

        public string StatusClass { get; }

        public string EventDescription { get; }

        public string ActionDescription { get; }

        // ReSharper disable once StyleCop.SA1650
        public bool AckState { get; }

        public string CardInfo { get; }

        public string AnalogInfo { get; }

        public int SeqNo { get; }

        public int NetNum { get; }

        public string NetAlias { get; }

        public string NodeAddress { get; }

        public string NodeAlias { get; }

        public string NodeType { get; }

        public string PointAddress { get; }

        public string PointAlias { get; }

        public string PointDescription { get; }

        public string PointType { get; }

        public string Screen { get; }

        public Color StatusClassColor { get; }

        /// <summary>
        /// True only for rows made by the public constructor; Empty leaves it false.
        /// </summary>
        public bool IsLoaded { get; }
    }
}
