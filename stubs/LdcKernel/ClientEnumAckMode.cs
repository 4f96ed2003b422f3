// Stand-in: how the client kernel acknowledges an event at the panel (LdcClientKernel), with the
// members the suite names. The kernel is not available, so the numbers are this stand-in's own.
using System;

namespace Matrix.Common.Interop.LdcClientKernel
{
    [Flags]
    public enum ClientEnumAckMode
    {
        /// <summary>The panel may take or leave the acknowledge.</summary>
        Optional = 0,
        Required = 1,
        /// <summary>The acknowledge also acknowledges the field devices.</summary>
        CanFieldAck = 2
    }
}
