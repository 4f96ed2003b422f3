/*
 * Turns a raw event-pipeline record (EvntPlStructEvent) into an Event for the workstation, looking
 * up the event's gateway, device and status classes in the shared IMatrixDataCache. Create works
 * out the offnormal flag first, because that flag picks both the status text and the status class.
 * The record's EFlags bits and its event type number then set the boolean properties. Whether the
 * event is monitored is decided last, from the local node key in SystemConfiguration and the
 * active monitoring profile named in WorkstationData.
 */
using System.Windows;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation
{
    internal sealed class EventFactory
    {
        public EventFactory(IMatrixDataCache matrixDataCache, WorkstationData workstationData, SystemConfiguration systemConfiguration)
        {
            MatrixDataCache = matrixDataCache;
            WorkstationData = workstationData;
            SystemConfiguration = systemConfiguration;
        }

        private IMatrixDataCache MatrixDataCache { get; }
        private WorkstationData WorkstationData { get; }
        private SystemConfiguration SystemConfiguration { get; }

        public Event Create(EvntPlStructEvent data, bool isDelete)
        {
            // The gateway key pairs the record's network with its source IP address as text, and
            // the device key uses network, node and point; the `as Device` cast gives null if the
            // cache returns some other type.
            IGateway gateway = MatrixDataCache.GetGateway(Gateway.GetKey(data.Addr.Net, data.SrcAddr.IP.ToIPAddressString()));
            Device device = MatrixDataCache.GetDevice(Device.GetKey(data.Addr.Net, data.Addr.Node, data.Addr.Point)) as Device;
            // The offnormal states, waiting or acknowledged, and the manual states count as
            // offnormal; only the manual states set IsNodeAcknowledged.
            bool isOffnormal = data.State.In(EvntPlEnumState.kEvntPlOffNormWait, EvntPlEnumState.kEvntPlAckedOffNorm, EvntPlEnumState.MOManualNff, EvntPlEnumState.MOManual);
            EvntPlEnumEventType eventType = data.Status.Num.GetEventType();
            // An event is local when its network and node make the same node key as the configured
            // local node.
            bool isLocalEvent = SystemConfiguration.LocalNodeKey == Node.GetKey(data.Addr.Net, data.Addr.Node);
            // This HardwareKey is used only to ask whether test monitoring may be used.
            HardwareKey hardwareKey = new HardwareKey();

            // The status text translates the offnormal string with OffId for offnormal events, and
            // the normal string with NormID for all others. IsTestMonitored needs three things:
            // the hardware key must allow it, the test monitoring profile must include this
            // status, network and node, and the device's network address must not be 1. With no
            // profile it is false.
            Event evnt = new Event(device, data.Status.Num)
            {
                IsDeleted = isDelete,
                StateId = (int)data.State,
                Gateway = gateway,
                IsClientEvent = data.EFlags.HasFlag(EvntPlMskAttribEvFlg.SRC_NODE),
                IsNetworkClassEvent = data.EFlags.HasFlag(EvntPlMskAttribEvFlg.CRIT_MSG),
                IsExistingEvent = data.EFlags.HasFlag(EvntPlMskAttribEvFlg.REDUNDANT),
                IsReliable = !data.EFlags.HasFlag(EvntPlMskAttribEvFlg.UNREL),
                SequenceNumber = data.Seq,
                AnalogValue = data.AnalogVal,
                AnalogUnit = data.AnalogUnits,
                CardFacilityCode = data.Addr.CardFacCode,
                CardNumber = (int)data.Addr.CardNum,
                IsClientAcknowledged = data.AckState == EvntPlEnumAckState.ES_ACKD,
                IsNodeAcknowledged = data.State.In(EvntPlEnumState.MOManualNff, EvntPlEnumState.MOManual),
                IsOffnormal = isOffnormal,
                Priority = data.AdjPriority,
                Time = data.AccTime.ToDateTime(),
                CardTime = data.Addr.CardTime.ToDateTime(),
                ReceivedTime = data.RcvTime.ToDateTime(),
                ActionDescription = data.ActionDescription,
                DeviceDescription = data.Description,
                EventDescription = data.EventDescription,
                Status = isOffnormal ? data.Status.EngOff.Translate((int)data.Status.OffId) : data.Status.EngNorm.Translate((int)data.Status.NormID),
                IsTestMonitored = hardwareKey.CanUseTestMonitoring ? (MatrixDataCache.TestMonitoringProfile?.IsIncluded(data.Status.Num, (int)data.Addr.Net, data.Addr.Node) ?? false) && device.Node.Network.Address != 1 : false
            };

            // Local events are always monitored; other events follow the active monitoring
            // profile, and if no profile is found under that name the event counts as monitored.
            evnt.IsMonitored = isLocalEvent || (MatrixDataCache.GetMonitoringProfile(WorkstationData.ActiveMonitoringProfile)?.IsIncluded(data.Status.Num, (int)data.Addr.Net, data.Addr.Node) ?? true);
            evnt.IsBackground = eventType == EvntPlEnumEventType.EM_BACKGROUND;
            evnt.IsSilence = eventType == EvntPlEnumEventType.SILENCE;
            evnt.IsAdvise = eventType == EvntPlEnumEventType.ADVISE;
            evnt.IsArmDisarm = eventType.In(EvntPlEnumEventType.ARM, EvntPlEnumEventType.DISARM);
            evnt.IsWalkTest = data.Status.Num.IsTestStatus();
            // StatusClass uses the record's class only for offnormal events and class 0 otherwise,
            // while OffnormalStatusClass always uses the record's class, so the offnormal class is
            // known even for a normal event.
            evnt.StatusClass = GetStatusClass(isOffnormal ? data.Status.SClass : 0);
            evnt.OffnormalStatusClass = GetStatusClass(data.Status.SClass);

            return evnt;
        }

        /// <summary>
        /// Falls back to status class 8 when the cache has no class for the given id; the result is
        /// still null if class 8 is missing too.
        /// </summary>
        private StatusClass GetStatusClass(int statusClassId)
        {
            return MatrixDataCache.GetStatusClass(statusClassId) ?? MatrixDataCache.GetStatusClass(8);
        }
    }
}
