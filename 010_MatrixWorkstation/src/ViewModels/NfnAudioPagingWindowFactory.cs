/*
 * Builds a paging window for an audio group, using the shared audio system, audio client and
 * paging service factory held here.
 */
using Matrix.Workstation.Views;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class NfnAudioPagingWindowFactory
    {
        public NfnAudioPagingWindowFactory(NfnAudioSystem nfnAudioSystem, Common.NfnAudioClient nfnAudioClient, NfnAudioPagingServiceFactory nfnAudioPagingServiceFactory)
        {
            NfnAudioSystem = nfnAudioSystem;
            NfnAudioClient = nfnAudioClient;
            NfnAudioPagingServiceFactory = nfnAudioPagingServiceFactory;
        }

        private Common.NfnAudioClient NfnAudioClient { get; }

        private NfnAudioSystem NfnAudioSystem { get; }

        private NfnAudioPagingServiceFactory NfnAudioPagingServiceFactory { get; }

        public NfnAudioPagingWindow Create(NfnAudioGroup audioGroup)
        {
            // Each call creates a new view model, and that view model creates its own paging
            // service from the factory for this group.
            return new NfnAudioPagingWindow(new NfnAudioPagingWindowViewModel(NfnAudioClient, NfnAudioPagingServiceFactory, NfnAudioSystem, audioGroup));
        }
    }
}
