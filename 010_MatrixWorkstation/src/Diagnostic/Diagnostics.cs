/*
 * Tracks whether debug mode is on and broadcasts it. A BehaviorSubject holds the latest state; it
 * is refreshed in the constructor, hourly by a poller, after every successful Enter and after
 * every Exit. A new subscriber gets the current value at once, then every refresh, even when the
 * value is unchanged.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Matrix.Common;

namespace Matrix.Workstation.Diagnostic
{
    internal sealed class Diagnostics : IDiagnostics, IDisposable
    {
        /// <summary>
        /// Starts false, so anyone subscribing before the constructor's first refresh sees
        /// disabled.
        /// </summary>
        private readonly BehaviorSubject<bool> _isEnabled = new BehaviorSubject<bool>(false);

        private DebugMode DebugMode { get; } = new DebugMode();

        public Diagnostics()
        {
            Poller = TaskHelpers.Poll(UpdateIsEnabled, (int)TimeSpan.FromHours(1).TotalMilliseconds);
            UpdateIsEnabled();
        }

        private IDisposable Poller { get; }

        public IObservable<bool> IsEnabled => _isEnabled.AsObservable();

        public void Dispose()
        {
            Poller?.Dispose();
        }

        public bool Enter(string response)
        {
            var success = DebugMode.EnterDebugMode(response);

            if (success)
            {
                UpdateIsEnabled();
            }

            return success;
        }

        public void Exit()
        {
            DebugMode.ExitDebugMode();
            UpdateIsEnabled();
        }

        public string GenerateChallenge()
        {
            return DebugMode.GenerateChallenge();
        }

        private void UpdateIsEnabled()
        {
            // The lock keeps the poller's refresh and caller-driven refreshes from pushing values
            // into the subject at the same time.
            lock(_isEnabled)
            {
                _isEnabled.OnNext(DebugMode.IsEnabled);
            }
        }
    }
}
