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
    }

    /// <summary>Where the event is: network, node and point.</summary>
    public struct EvntPlStructAddr
    {
        public int Net;
        public string Node;
        public string Point;
    }

    /// <summary>The event's status: its number and its normal and off-normal texts with their text ids.</summary>
    public struct EvntPlStructStatus
    {
        public int Num;
        public string EngNorm;
        public uint NormID;
        public string EngOff;
        public uint OffId;
    }
}
