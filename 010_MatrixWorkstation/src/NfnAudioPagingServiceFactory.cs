/*
 * Creates audio paging services for a given group and client. It supplies the shared data cache,
 * audio system, file system, audio player and workstation data it holds, so callers pass only the
 * per-group values.
 */
using Matrix.Common;

namespace Matrix.Workstation
{
    internal sealed class NfnAudioPagingServiceFactory
    {
        public NfnAudioPagingServiceFactory(
            IMatrixDataCache matrixDataCache,
            NfnAudioSystem nfnAudioSystem,
            IMatrixFileSystem matrixFileSystem,
            NfnAudioClientAudioPlayer nfnAudioClientAudioPlayer,
            WorkstationData workstationData)
        {
            MatrixDataCache = matrixDataCache;
            NfnAudioSystem = nfnAudioSystem;
            MatrixFileSystem = matrixFileSystem;
            NfnAudioClientAudioPlayer = nfnAudioClientAudioPlayer;
            WorkstationData = workstationData;
        }

        private IMatrixDataCache MatrixDataCache { get; }

        private NfnAudioSystem NfnAudioSystem { get; }

        private IMatrixFileSystem MatrixFileSystem { get; }

        private NfnAudioClientAudioPlayer NfnAudioClientAudioPlayer { get; }

        private WorkstationData WorkstationData { get; }

        public NfnAudioPagingService Create(NfnAudioGroup group, NfnAudioClient client)
        {
            // Each call builds a new service, but every service gets the same player and the other
            // dependencies held here.
            return new NfnAudioPagingService(client, MatrixDataCache, NfnAudioSystem, group, MatrixFileSystem, NfnAudioClientAudioPlayer, WorkstationData);
        }
    }
}
