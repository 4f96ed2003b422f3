/*
 * List of non-emergency audio groups, sorted by name. It is the counterpart of
 * NfnAudioGroupsViewModel and is filled on Load only when the audio system allows audio.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    sealed class NfnGeneralAudioGroupsViewModel : BindableBase
    {
        public ObservableCollection<NfnAudioGroupViewModel> AudioGroups { get; } = new ObservableCollection<NfnAudioGroupViewModel>();
        public NfnGeneralAudioGroupsViewModel(NfnAudioSystem audioSystem, NfnAudioPagingDialogLauncher dialogLauncher, ViewPermission viewPermission)
        {
            AudioSystem = audioSystem;
            DialogLauncher = dialogLauncher;
            ViewPermission = viewPermission;

            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
        }

        private NfnAudioSystem AudioSystem { get; }

        public ViewPermission ViewPermission { get; }

        public System.Windows.Input.ICommand LoadCommand { get; }
        public System.Windows.Input.ICommand CloseCommand { get; }

        private void Load()
        {
            // This list is gated by IsAudioAllowed, not by IsUlAudio as the emergency list is.
            // When audio is not allowed, the list stays empty.
            if (AudioSystem.IsAudioAllowed)
            {
                // The rows are built with the same audio system and launcher, so their State
                // tracks the system's current and active groups just like the emergency rows do.
                AudioGroups.AddRange(AudioSystem.AudioGroups.Where(g => !g.IsEmergency)
                                      .OrderBy(g => g.Name).Select(audioGroup => new NfnAudioGroupViewModel(audioGroup, AudioSystem, DialogLauncher)));
            }
        }

        private void Close()
        {
            // Close empties the list, and the next Load rebuilds it from scratch.
            AudioGroups.Clear();
        }

        public NfnAudioPagingDialogLauncher DialogLauncher { get; }
    }
}
