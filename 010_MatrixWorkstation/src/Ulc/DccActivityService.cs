/*
 * Creates an activity monitor (constructed with 10000) and, on each activity callback, may send a
 * DCC heartbeat to the first network with an address above 1. The monitor is returned as the
 * caller's disposable.
 */
using System.Linq;
using Matrix.Common.Db;
using Matrix.Workstation.Client;

namespace Matrix.Workstation.Ulc
{
    internal static class DccActivityService
    {
        public static System.IDisposable Run(IClientController clientTransport, IMatrixDataCache matrixDataCache)
        {
            var idleMonitor = new ActivityMonitor(10000);
            idleMonitor.Activity += (sender, hasActivity) =>
                {
                    var networkAddress = matrixDataCache.Networks.FirstOrDefault(n => n.Address > 1)?.Address;
                    if (networkAddress.HasValue)
                    {
                        bool hasFireAlarm = false;
                        // With activity a heartbeat always goes out. Without activity, one is sent
                        // only if the cache holds an offnormal fire-alarm event. If there is no
                        // network above address 1, nothing is sent.
                        if (!hasActivity)
                        {
                            hasFireAlarm = matrixDataCache.Events.Any(ev => ev.IsOffnormal && ev.StatusId == Status.FireAlarm);
                        }

                        if (hasActivity || hasFireAlarm)
                        {
                            clientTransport.SendDccHeartbeat(networkAddress.Value);
                        }
                    }
                };

            return idleMonitor;
        }
    }
}
