// Stand-in: the enums and limits of the kernel's TCP protocol (LdcSharedKernel), with the members
// the suite names. The kernel is not available, so the numbers are this stand-in's own, except
// kAddrFormSize (the four bytes of an IPv4 address); 0 is COMM_NORMAL (TransOK), a transaction that went well.
namespace Matrix.Common.Interop.LdcSharedKernel
{
    public enum ProtEnumSysActionEnum
    {
        sysACTION_NODE_UPDATE = 1,
        sysACTION_NODE_CONTROL_REQUEST = 2,
        sysACTION_SYSTEM_NOTIFY = 3,
        sysACTION_SYSTEM_CONFIGURATION_CHANGE = 4,
        sysACTION_NODE_SYSTEM_AUDIO_CONTROL_STATE = 5,
        sysACTION_DCC_REQUEST_GRANT = 6,
        sysACTION_DCC_HEARTBEAT = 7,
        sysACTION_DCC_REQUEST_PENDING = 8,
        sysACTION_DCC_REQUEST_INVALIDNODES = 9
    }

    public enum ProtEnumSysUnitEnum
    {
        sysUNIT_FACT_DB = 1
    }

    public enum ProtEnumTransResultEnum
    {
        COMM_NORMAL = 0,
        TransOK = 0,
        kErrInvalidMessage = 1,
        kErrNoDstNode = 2,
        kErrNoResqProt = 3,
        kErrIsNodeFault = 4,
        kErrExecFailIo = 5,
        kErrNodeExecFail = 6,
        kErrNCAppInControl = 7
    }

    public enum PchlimEnum
    {
        /// <summary>The most characters of a response text.</summary>
        kRespSize = 255
    }

    public enum AddrFormEnum
    {
        kAddrFormSize = 4
    }

    /// <summary>The status byte of a DCC request's reply.</summary>
    public enum DccStatusEnum : byte
    {
        None = 0,
        Partial = 1,
        Full = 2,
        Requesting = 3,
        GrantAll = 4,
        GrantOnly = 5,
        Deny = 6
    }

    public static class SharedSystem
    {
        public static class BaseEnums
        {
            /// <summary>Which controller holds a node's audio.</summary>
            public enum NodeAudioControlStateEnum : byte
            {
                massNotificationSystemController = 1
            }
        }
    }
}
