/*
 * Holds the editable list of audio groups for one page visit: Load reads inputs, nodes, devices
 * and groups, and Unload drops them. Edits stay in the group view models until Save. There, group
 * rows missing from the list are deleted, each group saves itself, and ChangedEvent is published.
 * Delete only removes a group from the list. The current group is validated before Add, Save and
 * any change of selection: it needs a description, and no other group may have the same name,
 * ignoring case. An invalid group keeps the selection and shows a message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Lists the audio groups by name, and adds, deletes and saves them. A group must have a
    /// name that no other group has.
    /// </summary>
    internal sealed class AudioGroupsViewModel : BindableBase
    {
        public AudioGroupsViewModel(IDataStore dataStore, IDialogService dialogService, AudioGroupsChangedEvent changedEvent)
        {
            DataStore = dataStore;
            DialogService = dialogService;
            ChangedEvent = changedEvent;
            LoadCommand = new DelegateCommand(Load);
            UnloadCommand = new DelegateCommand(Unload);
            AddCommand = new DelegateCommand(Add);
            // Delete needs a current group; OnCurrentChanged refreshes this check.
            DeleteCommand = new DelegateCommand(Delete, () => AudioGroups.Current != null);
            SaveCommand = new DelegateCancelCommand(Save);
        }

        private IDataStore DataStore { get; }
        private IDialogService DialogService { get; }
        private AudioGroupsChangedEvent ChangedEvent { get; }
        private IMatrixDB MatrixDb => DataStore.MatrixDb;
        /// <summary>
        /// Filled by Load and shared by every group view model, including groups made later by Add.
        /// </summary>
        private IReadOnlyCollection<AudioGroupInputViewModel> Inputs { get; set; }
        private IReadOnlyCollection<DbNode> Nodes { get; set; }
        private IReadOnlyCollection<DbDevice> Devices { get; set; }

        /// <summary>
        /// Keeps the groups sorted by name, ignoring case, through NameComparer.
        /// </summary>
        public SelectorListViewModel<AudioGroupViewModel> AudioGroups { get; } = new SelectorListViewModel<AudioGroupViewModel>(new NameComparer());

        /// <summary>
        /// Every group picks its starting type from this one list, comparing each enum value as an
        /// int with the stored type.
        /// </summary>
        public IReadOnlyCollection<AudioGroupTypeViewModel> Types { get; } = new List<AudioGroupTypeViewModel>
        {
            new AudioGroupTypeViewModel(DbAudioGroupTypeEnum.Speaker, "Speaker".Translate(), "Pages the speakers of the nodes".Translate()),
            new AudioGroupTypeViewModel(DbAudioGroupTypeEnum.Nac1, "NAC".Translate(), "Sounds the notification circuits of the nodes".Translate()),
            new AudioGroupTypeViewModel(DbAudioGroupTypeEnum.Relay, "Relay".Translate(), "Switches the relays of the nodes".Translate()),
            new AudioGroupTypeViewModel(DbAudioGroupTypeEnum.Pager, "Pager".Translate(), "Pages the pagers of the nodes".Translate()),
            new AudioGroupTypeViewModel(DbAudioGroupTypeEnum.Sequence, "Sequence".Translate(), "Plays a sequence on the nodes".Translate()),
            new AudioGroupTypeViewModel(DbAudioGroupTypeEnum.Direct, "Direct".Translate(), "Pages the nodes directly".Translate()),
            new AudioGroupTypeViewModel(DbAudioGroupTypeEnum.Alert, "Alert".Translate(), "Sounds the alert tone on the nodes".Translate()),
            new AudioGroupTypeViewModel(DbAudioGroupTypeEnum.AllCall, "All Call".Translate(), "Pages every speaker of the nodes".Translate()),
            new AudioGroupTypeViewModel(DbAudioGroupTypeEnum.Evacuate, "Evacuate".Translate(), "Sounds the evacuation tone on the nodes".Translate()),
            new AudioGroupTypeViewModel(DbAudioGroupTypeEnum.Inactive, "Inactive".Translate(), "Silences the nodes".Translate()),
            new AudioGroupTypeViewModel(DbAudioGroupTypeEnum.SysGroup, "System Group".Translate(), "Plays on the devices, with no input".Translate()),
            new AudioGroupTypeViewModel(DbAudioGroupTypeEnum.FResGroup, "Fire Response Group".Translate(), "Plays an input on the devices".Translate())
        };

        public ICommand LoadCommand { get; }
        public ICommand UnloadCommand { get; }
        public ICommand AddCommand { get; }
        public DelegateCommand DeleteCommand { get; }
        public ICancelCommand SaveCommand { get; }

        private void Load()
        {
            Inputs = MatrixDb.GetDvcInputList().ToList().Select(i => new AudioGroupInputViewModel(i)).ToList();
            // Nodes are gathered across all networks, so a group can play on any node of the
            // system.
            Nodes = MatrixDb.GetNetworkList().ToList().SelectMany(n => MatrixDb.GetNodeList(n.NetworkNum).ToList()).ToList();
            Devices = MatrixDb.GetDeviceList().ToList();
            AudioGroups.CurrentChanged += OnCurrentChanged;
            AudioGroups.Initialize(MatrixDb.GetAudioGroupList().ToList().Select(g => new AudioGroupViewModel(MatrixDb, Types, Inputs, Nodes, Devices, g)));
            // Subscribed after Initialize so that loading never triggers validation.
            AudioGroups.CurrentChanging += OnCurrentChanging;
        }

        private void Unload()
        {
            // CurrentChanging is removed before Clear, so emptying the list never opens a
            // validation message.
            AudioGroups.CurrentChanging -= OnCurrentChanging;
            AudioGroups.CurrentChanged -= OnCurrentChanged;
            AudioGroups.Clear();
        }

        private void Add()
        {
            // The current group must be valid first, because selecting the new group would
            // otherwise leave an invalid one behind.
            if (!ValidateCurrent())
            {
                return;
            }

            // The new group's name is one that no listed group uses, so it passes the duplicate
            // check at once.
            var audioGroup = new AudioGroupViewModel(MatrixDb, Types, Inputs, Nodes, Devices, null, AudioGroups.Select(g => g.Name.Value).GetUniqueName(255));
            AudioGroups.Add(audioGroup);
            AudioGroups.Current = audioGroup;
        }

        private void Delete()
        {
            // The row is deleted on Save.
            if (DialogService.YesNo("Are you sure you want to delete %1?".Translate(AudioGroups.Current.Name.Value)))
            {
                AudioGroups.Remove(AudioGroups.Current);
            }
        }

        private bool Save(bool parameter)
        {
            if (!ValidateCurrent())
            {
                return false;
            }

            // Any row whose key no listed group holds was removed with Delete and is deleted here.
            var ids = AudioGroups.Select(g => g.Id).ToHashSet();
            foreach (var audioGroup in MatrixDb.GetAudioGroupList().ToList().Where(g => !ids.Contains(g.AudioGroupKey)))
            {
                var deleted = audioGroup;
                MatrixDb.DeleteAudioGroup(ref deleted);
            }

            // Groups are saved after the deletions; each writes only when it is valid and dirty.
            AudioGroups.ForEach(g => g.Save());
            // Published after all writes, so listeners read the saved state.
            ChangedEvent.Publish();
            return true;
        }

        private bool ValidateCurrent()
        {
            var audioGroup = AudioGroups.Current;
            var error = audioGroup?.ValidationError;
            // Only the current group is checked, ignoring case, as the list sorts; "Lobby" and
            // "lobby" count as the same name.
            if (error == null && audioGroup != null && AudioGroups.Any(g => g != audioGroup && string.Equals(g.Name.Value, audioGroup.Name.Value, StringComparison.OrdinalIgnoreCase)))
            {
                error = "This change will result in a duplicate entry.".Translate();
            }

            if (error != null)
            {
                DialogService.OpenMessage(error);
            }

            return error == null;
        }

        private void OnCurrentChanging(object sender, CancelEventArgs e)
        {
            // Keeps the selection on an invalid group until it is fixed.
            e.Cancel = !ValidateCurrent();
        }

        private void OnCurrentChanged(object sender, EventArgs e)
        {
            // Keeps the Delete button in step with whether a group is current.
            DeleteCommand.RaiseCanExecuteChanged();
        }

        private sealed class NameComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                // An item that is not a group compares as a null name, which string.Compare sorts
                // first.
                return string.Compare((x as AudioGroupViewModel)?.Name.Value, (y as AudioGroupViewModel)?.Name.Value, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
