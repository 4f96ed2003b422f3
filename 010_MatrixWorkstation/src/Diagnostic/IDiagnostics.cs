/*
 * Enables a diagnostic mode through a challenge and a response, and publishes whether the mode is
 * enabled.
 */
using System;

namespace Matrix.Workstation.Diagnostic
{
    interface IDiagnostics
    {
        string GenerateChallenge();
        bool Enter(string response);
        void Exit();
        IObservable<bool> IsEnabled { get; }
    }
}
