/*
 * Passes trouble requests to ClientTransport, which creates them as local trouble events stamped
 * with the current local time.
 */
using System;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Client;

namespace Matrix.Workstation.SmokeControl
{
    /// <summary>
    /// This class uses the ClientTransport class to create trouble
    /// </summary>
    internal sealed class TroubleEventGenerator : ITroubleEventGenerator
    {
        public TroubleEventGenerator(ClientTransport clientTransport)
        {
            ClientTransport = clientTransport;
        }

        public ClientTransport ClientTransport { get; }

        /// <summary>
        /// Forwards the device, description and offnormal flag to CreateLocalTroubleEvent;
        /// isOffNormal defaults to true, so callers clearing a trouble pass false.
        /// </summary>
        public void CreateTroubleEvent(IDevice device, EvntPlEnumState state, string eventDescription, bool isOffNormal = true)
        {
            ClientTransport.CreateLocalTroubleEvent(device, DateTime.Now, eventDescription, isOffNormal);
        }
    }
}
