/*
 * View model for one audio group. It exposes the group's name, input type, availability and a
 * combined State flag set, and it launches the paging dialog for the group. Five change events
 * keep State and IsSelected current: three from the group and two from the audio system. Each
 * event causes both values to be recomputed from scratch.
 */
using System;
using System.Windows.Input;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    sealed class NfnAudioGroupViewModel : BindableBase
    {
        private NfnAudioGroupState _state;
        private bool _isSelected;
        
        /// <summary>
        /// The constructor calls OnStateChange once at the end, so State and IsSelected are valid
        /// before any event fires.
        /// </summary>
        public NfnAudioGroupViewModel(
            NfnAudioGroup model,
            NfnAudioSystem audioSystem,
            NfnAudioPagingDialogLauncher dialogLauncher)
        {
            Model = model;
            Model.IsActiveChange += OnStateChange;
            Model.IsFullyFunctionalChange += OnStateChange;
            Model.IsAvailableChange += OnStateChange;

            AudioSystem = audioSystem;
            DialogLauncher = dialogLauncher;
            AudioSystem.ActiveAudioGroupChange += OnStateChange;
            AudioSystem.CurrentAudioGroupChange += OnStateChange;
            LaunchCommand = new DelegateCommand(Launch);

            OnStateChange();
        }

        private void Launch()
        {
            // The dialog is opened with the model's Id, not with this view model's settable Id
            // property.
            DialogLauncher.Launch(Model.Id);
        }

        NfnAudioGroup Model { get; }

        NfnAudioSystem AudioSystem { get; }

        NfnAudioPagingDialogLauncher DialogLauncher { get; }

        public ICommand LaunchCommand { get; }

        public DbAudioGroupTypeEnum GroupType { get; set; }

        public int Id { get; set; }

        public NfnAudioGroupState State
        {
            get { return _state; }
            set { SetProperty(ref _state, value); }
        }

        public string Name => Model.Name;

        /// <summary>
        /// A null InputType on the model becomes the enum's default value.
        /// </summary>
        public DbDvcInputInputTypeEnum InputType => Model.InputType.GetValueOrDefault();

        public bool IsAvailable => Model.IsAvailable;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// The default arguments let the constructor call this handler with no arguments. Each
        /// State line sets or clears exactly one flag and leaves the others as they are.
        /// </summary>
        private void OnStateChange(object sender = null, EventArgs e = null)
        {
            // Selection follows the audio system's CurrentAudioGroup.
            IsSelected = Model == AudioSystem.CurrentAudioGroup;
            // The Active flag follows IsActive, not which group is currently active; Playing is
            // set separately below.
            State = Model.IsActive ? State|NfnAudioGroupState.Active : State & ~NfnAudioGroupState.Active;
            // Trouble is inverted: it is set when the group is not fully functional. For example,
            // an active group that is not fully functional and is not playing has State equal to
            // Active plus Trouble.
            State = Model.IsFullyFunctional ? State & ~NfnAudioGroupState.Trouble : State|NfnAudioGroupState.Trouble;
            State = (Model == AudioSystem.ActiveAudioGroup) ? State|NfnAudioGroupState.Playing : State & ~NfnAudioGroupState.Playing;
            // Unavailable is likewise set only when IsAvailable is false.
            State = Model.IsAvailable ? State & ~NfnAudioGroupState.Unavailable : State|NfnAudioGroupState.Unavailable;
        }
    }
}
