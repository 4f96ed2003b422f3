// Stand-in: an event record of a panel as the native kernel reports it (LdcSharedKernel), with the
// fields the suite names.
namespace Matrix.Common.Interop.LdcSharedKernel
{
    public struct EvntPlStructEvent
    {
        public EvntPlStructAddr Addr;
        public EvntPlStructStatus Status;
        public EvntPlEnumState State;
        public EvntPlEnumAckState AckState;
        /// <summary>The point (device) type of the event's device.</summary>
        public int PointType;
        /// <summary>The node type of the event's node; 0 when the panel leaves it out.</summary>
        public int NodeType;
        /// <summary>The application that reported the event (its gateway).</summary>
        public AppAddr SrcAddr;
        public EvntPlMskAttribEvFlg EFlags;
        public uint Seq;
        public uint AdjPriority;
        public double AnalogVal;
        public string AnalogUnits;
        /// <summary>When the panel accepted the event, and when the workstation received it.</summary>
        public KernelTime AccTime;
        public KernelTime RcvTime;
        public string ActionDescription;
        public string Description;
        public string EventDescription;
    }

    /// <summary>Where the event is: network, node and point.</summary>
    public struct EvntPlStructAddr
    {
        public int Net;
        public string Node;
        public string Point;
        /// <summary>The card of an access event.</summary>
        public string CardFacCode;
        public uint CardNum;
        public KernelTime CardTime;
    }

    /// <summary>The event's status: its number and its normal and off-normal texts with their text ids.</summary>
    public struct EvntPlStructStatus
    {
        public int Num;
        public string EngNorm;
        public uint NormID;
        public string EngOff;
        public uint OffId;
        /// <summary>The status class of the off-normal state.</summary>
        public int SClass;
    }
}
