/*
 * Polls the key every 5 seconds and publishes a KeyPermissionsChangedEvent each time its validity
 * differs from the last value seen. If the key is already invalid at start, no poll runs and an
 * empty disposable is returned.
 */
using System;
using Matrix.Common;

namespace Matrix.Workstation
{
    internal static class KeyPermissionsMonitor
    {
        public static IDisposable Run(KeyPermissions keyPermissions, IEventAggregator eventAggregator)
        {
            if (!keyPermissions.IsValid)
            {
                return Disposable.Empty;
            }

            // Starts as true because the early return guarantees the key was valid when the poll
            // began.
            bool hadValidKey = true;
            return TaskHelpers.Poll(new Action(() =>
            {
                bool isValid = keyPermissions.IsValid;
                if (isValid != hadValidKey)
                {
                    hadValidKey = isValid;
                    eventAggregator.Publish(new KeyPermissionsChangedEvent());
                }
            }), 5000);
        }
    }
}
