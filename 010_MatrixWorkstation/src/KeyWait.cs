/*
 * Blocks the calling thread until the hardware key reports a state other than the default, or
 * until four minutes pass, polling once a second. Only the first call waits; later calls return at
 * once.
 */
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using System;
using System.Threading;

namespace Matrix.Workstation
{
    static class KeyWait
    {
        static bool HasExecuted { get; set; }

        public static void Run(IHardwareKey key)
        {
            if (!HasExecuted)
            {
                HasExecuted = true;
                var startTime = DateTime.Now;
                while (key.State == default(KeyEnumState) && DateTime.Now < startTime.AddMinutes(4))
                {
                    Thread.Sleep(1000);
                }
            }
        }
    }
}
