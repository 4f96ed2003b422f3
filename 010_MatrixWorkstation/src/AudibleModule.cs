/*
 * Wires event-driven audio playback into the workstation. Initialize starts EventAudioPlayer with
 * the shared audio player, event aggregator and file system, and keeps the returned handle so
 * Dispose can stop it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Matrix.Common;

namespace Matrix.Workstation
{
    using Dispose = System.IDisposable;

    // Regarding our goal of making Workstation more modularized,
    // this could act as an independent "Audible Control" module.
    internal sealed class AudibleModule : IModule, IDisposable
    {
        private ICollection<Dispose> Disposables { get; } = new List<Dispose>();

        public AudibleModule(
            DataModule data,
            NfnAudioModule nfnAudio,
            ModularizationModule modularization)
        {
            Data = data;
            NfnAudio = nfnAudio;

            Modularization = modularization;
        }

        private DataModule Data { get; }

        private NfnAudioModule NfnAudio { get; }

        private ModularizationModule Modularization { get; }

        void IModule.Initialize()
        {
            // Nothing plays until Initialize runs, and each call adds another running player to
            // Disposables.
            Disposables.Add(EventAudioPlayer.Run(
                NfnAudio.NfnAudioClientAudioPlayer,
                Modularization.EventAggregator,
                Data.MatrixFileSystem));
        }

        public void Dispose()
        {
            // Disposes in reverse order of creation, so the most recently started work stops
            // first.
            Disposables?.Reverse().ForEach(d => d.Dispose());
        }
    }
}
