/*
 * Creates an NfnAudioNetwork for a given network number and wires each one to the single
 * activation monitor passed in, so every network shares the same input events.
 */
using Prism.Events;

namespace Matrix.Workstation
{
    internal sealed class NfnAudioNetworkFactory
    {
        public NfnAudioNetworkFactory(NfnAudioInputActivationMonitor nfnAudioInputActivationMonitor)
        {
            NfnAudioInputActivationMonitor = nfnAudioInputActivationMonitor;
        }

        private NfnAudioInputActivationMonitor NfnAudioInputActivationMonitor { get; }

        public NfnAudioNetwork Create(int networkId)
        {
            return new NfnAudioNetwork(networkId, NfnAudioInputActivationMonitor);
        }
    }
}
