// Stand-in: the enums of the kernel's panel events (LdcSharedKernel), with the members the suite
// names. The kernel is not available, so the numbers are this stand-in's own; as the suite reads
// them, a state up to 126 is normal, and a state from kEvntPlAckedOffNorm up latches.
using System;

namespace Matrix.Common.Interop.LdcSharedKernel
{
    public enum EvntPlEnumState
    {
        evntNormal0 = 0,
        Normal = 0,
        EnumState_PI_EventMarkerState_UNMARKED = 0,
        kEvntPlNormWait = 1,
        kEvntPlAckedNorm = 2,
        kEvntPlAckedOffNorm = 127,
        kEvntPlOffNormWait = 128,
        /// <summary>The states of the trouble events that test monitoring raises for a node, normal and
        /// off-normal; values of their own, as a second name for a value changes the name it prints.</summary>
        NORMAL = 4,
        OFNOR = 129,
        /// <summary>The states that a workstation gives the trouble events it raises itself.</summary>
        enumPlStateNormal = 0,
        EvntPlEnum_At_Normal = 0,
        enumPlStateTrouble = 129,
        EvntPlEnum_At_Trouble = 129,
        AlarmOn = 130,
        /// <summary>The PC monitor's hardware events: the fan or temperature normal, or in trouble.</summary>
        EPLST_NORMAL = 0,
        EPLST_ABNORMAL = 131,
        /// <summary>An off-normal state that the operator set by hand at the node (with and without its notice).</summary>
        MOManual = 132,
        MOManualNff = 133,
        /// <summary>The off-normal state of the workstation's software-licence trouble.</summary>
        Offnormal = 134,
        /// <summary>An event with no normal or off-normal state, which does not latch (the unsupported OS).</summary>
        kNA = 3,
        EnumState_PI_EventMarkerState_MARKED = 255,
        evntNormal255 = 255,
        /// <summary>The event-list states that a query asks for, combined as a mask: off-normal
        /// unacknowledged, returned to normal unacknowledged, off-normal silenced, off-normal acknowledged,
        /// returned unacknowledged.</summary>
        OFFNORM_UNACK = 0x1000,
        RTN_NORM_UNACK = 0x100,
        OFFNORM_SIL = 0x200,
        OFFNORM_ACK = 0x400,
        RTN_UNACK = 0x800
    }

    public enum EvntPlEnumAckState
    {
        evntOff = 0,
        kEvntPlAcked = 1,
        ES_ACKD = 1
    }

    [Flags]
    public enum EvntPlEnumEventType
    {
        evntIndicators = 1,
        evntSilenceState = 2,
        /// <summary>The kind of an event's status (GetEventType): background, silence, advise, armed, disarmed.</summary>
        EM_BACKGROUND = 4,
        SILENCE = 8,
        ADVISE = 16,
        ARM = 32,
        DISARM = 64
    }

    /// <summary>The attributes of an event: reported by the client's own node, a critical message, already
    /// known before the connection, unreliable.</summary>
    [Flags]
    public enum EvntPlMskAttribEvFlg
    {
        SRC_NODE = 1,
        CRIT_MSG = 2,
        REDUNDANT = 4,
        UNREL = 8
    }

    public enum EvntPlEnumClearScope
    {
        clrAll = 0,
        clrDevice = 1
    }
}
