/*
 * List of emergency audio groups, sorted by name. It is filled on Load only when the audio system
 * reports UL audio, and emptied on Close.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    sealed class NfnAudioGroupsViewModel : BindableBase
    {
        public ObservableCollection<NfnAudioGroupViewModel> AudioGroups { get; } = new ObservableCollection<NfnAudioGroupViewModel>();

        public NfnAudioGroupsViewModel(NfnAudioSystem audioSystem, NfnAudioPagingDialogLauncher dialogLauncher, ViewPermission viewPermission)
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
            // When IsUlAudio is false, the list stays empty, because Load adds nothing.
            if (AudioSystem.IsUlAudio)
            {
                // Each row shares this view model's audio system and dialog launcher, so all rows
                // react to the same current and active group changes.
                foreach (var ag in AudioSystem.AudioGroups.Where(g => g.IsEmergency).OrderBy(g => g.Name))
                {
                    AudioGroups.Add(new NfnAudioGroupViewModel(ag, AudioSystem, DialogLauncher));
                }
            }
        }

        private void Close()
        {
            // Clearing drops the row view models. Load builds new ones, so reopening the pane
            // starts from the audio system's current groups.
            AudioGroups.Clear();
        }

        public NfnAudioPagingDialogLauncher DialogLauncher { get; }
    }
}
