/*
 * Edits the list of monitoring profiles and keeps every change in view models until Save. Save
 * first deletes from the database the profiles no longer listed, then saves each remaining one.
 * Load creates the profile database and the list and hooks the selection events, and Unload
 * unhooks them and clears the list. Switching the current profile, adding, copying and saving each
 * validate the current profile first and show any error in a dialog. A failed validation cancels
 * the switch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Honeywell.Ldc.Ui;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class MonitoringProfilesViewModel : BindableBase
    {
        /// <summary>
        /// A sorted list with a current item. The comparer orders profiles by name, ignoring case.
        /// </summary>
        public SelectorListViewModel<MonitoringProfileViewModel> MonitoringProfiles { get; } = new SelectorListViewModel<MonitoringProfileViewModel>(new MonitoringProfileViewModelComparer());

        public MonitoringProfilesViewModel(IPromptDialog dialogService, IDataStore dataStore)
        {
            this.DialogService = dialogService;
            this.DataStore = dataStore;

            this.LoadCommand = new DelegateCommand(this.Load);
            this.UnloadCommand = new DelegateCommand(this.Unload);
            this.AddCommand = new DelegateCommand(this.Add);
            this.CopyCommand = new DelegateCommand(this.Copy, () => this.MonitoringProfiles.Current != null);
            // Copy needs a current profile. Delete also needs that profile not to be the
            // monitor-all profile.
            this.DeleteCommand = new DelegateCommand(this.Delete, () => this.MonitoringProfiles.Current != null & this.MonitoringProfiles.Current?.IsMonitorAll == false);
            this.SaveCommand = new DelegateCancelCommand(this.Save);
        }

        private IDataStore DataStore { get; }

        private IPromptDialog DialogService { get; }

        private MonitoringProfileDatabase MonitoringProfileDatabase { get; set; }

        private int ActiveMonitoringProfile => this.DataStore.WorkstationInfo.ActiveMonitoringProfile;

        /// <summary>
        /// True only when the current profile is this workstation's active profile and test
        /// monitoring is running.
        /// </summary>
        private bool IsTestMonitoringConfiguredOnActiveProfile => this.MonitoringProfiles.Current?.Id == this.ActiveMonitoringProfile && this.DataStore.IsTestMonitoringActive;

        public ICommand LoadCommand { get; }

        public ICommand UnloadCommand { get; }

        public ICommand AddCommand { get; }

        public DelegateCommand CopyCommand { get; }

        public DelegateCommand DeleteCommand { get; }

        public ICancelCommand SaveCommand { get; }

        private void Load()
        {
            this.MonitoringProfileDatabase = new MonitoringProfileDatabase(this.DataStore.MatrixDb, this.DataStore.MstStatDb, (int)this.DataStore.MatrixData.SystemMode, this.DataStore.WorkstationInfo);

            // CurrentChanged is hooked before Initialize, so the command states follow the first
            // selection. CurrentChanging is hooked after it, so any current change made while the
            // list is filled is not validated.
            this.MonitoringProfiles.CurrentChanged += this.OnMonitoringProfilesCurrentChanged;
            this.MonitoringProfiles.Initialize(this.MonitoringProfileDatabase.GetMonitoringProfiles()
                .OrderBy(monitoringProfile => monitoringProfile.Description)
                .Select(monitoringProfile =>
                {
                    return new MonitoringProfileViewModel(this.MonitoringProfileDatabase, monitoringProfile);
                })
            );

            this.MonitoringProfiles.CurrentChanging += this.OnMonitoringProfilesCurrentChanging;
        }

        private void Unload()
        {
            this.MonitoringProfiles.CurrentChanging -= this.OnMonitoringProfilesCurrentChanging;
            this.MonitoringProfiles.CurrentChanged -= this.OnMonitoringProfilesCurrentChanged;
            this.MonitoringProfiles.Clear();
        }

        private void Add()
        {
            if (!this.ValidateCurrent())
            {
                return;
            }

            // The new profile gets a name that no listed profile uses, and it becomes current.
            string name = this.GetUniqueName();
            MonitoringProfileViewModel newProfile = new MonitoringProfileViewModel(this.MonitoringProfileDatabase, name);
            this.MonitoringProfiles.Add(newProfile);
            this.MonitoringProfiles.Current = newProfile;
        }

        private void Copy()
        {
            if (!this.ValidateCurrent())
            {
                return;
            }

            MonitoringProfileViewModel newEntry = this.MonitoringProfiles.Current.Clone(this.GetUniqueName());
            this.MonitoringProfiles.Add(newEntry);
            this.MonitoringProfiles.Current = newEntry;
        }

        private void Delete()
        {
            // Profiles with an Id of zero or below are never treated as assigned.
            bool isUsedByUsers = ((MatrixDBList<DbUser>)this.DataStore.MatrixDb.GetUserList()).ToList()
                                .Any(u => u.MonitoringProfileKey == this.MonitoringProfiles.Current.Id && this.MonitoringProfiles.Current.Id > 0);

            bool isAssignedForLoggedOut = ((MatrixDBList<DbUser>)this.DataStore.MatrixDb.GetUserList()).ToList()
                                .Any(u => u.UserKey == DbUser.DefaultUserID && this.MonitoringProfiles.Current.Id > 0 && u.MonitoringProfileKey == this.MonitoringProfiles.Current.Id);

            string promptText = "Are you sure you want to delete %1?".Translate(5172, MonitoringProfiles.Current.Name.Value);
            // The checks run in a fixed order, and the first one that applies shows its message
            // and stops: logged-out assignment, then user assignment, then test monitoring on the
            // active profile. Only after all three does the user get asked to confirm.
            if (isAssignedForLoggedOut)
            {
                this.DialogService.OpenMessage("The selected profile is currently assigned to Logged Out Monitoring Profile.".Translate(11071), "");
                return;
            }

            if (isUsedByUsers)
            {
                this.DialogService.OpenMessage("The profile being removed is currently assigned to one or more user accounts.".Translate(1812), "");
                return;
            }

            if (this.IsTestMonitoringConfiguredOnActiveProfile)
            {
                this.DialogService.OpenMessage(MLStrings.ProhibitActiveProfileDeletingValidationMessage, "");
                return;
            }

            if (this.DialogService.YesNo(promptText, ""))
            {
                // This removes the profile from the list only. UpdateDatabase deletes the database
                // row on Save.
                this.MonitoringProfiles.Remove(this.MonitoringProfiles.Current);
            }
        }

        /// <summary>
        /// Returns true when the current profile has no error, and also when there is no current
        /// profile.
        /// </summary>
        private bool ValidateCurrent()
        {
            string error = this.GetValidationError(this.MonitoringProfiles.Current);
            if (error != null)
            {
                this.DialogService.OpenMessage(error, "");
            }

            return error == null;
        }

        private bool Save(bool _)
        {
            if (!this.ValidateCurrent())
            {
                return false;
            }

            this.UpdateDatabase();

            return true;
        }

        private void UpdateDatabase()
        {
            // For example, stored keys 1, 2 and 3 with listed ids 1 and 3 delete key 2. Then every
            // listed profile saves itself, new ones included.
            HashSet<int> monitoringProfileIds = this.MonitoringProfiles.Select(s => s.Id).ToHashSet();
            this.MonitoringProfileDatabase.GetMonitoringProfiles()
                .Where(monitoringProfile => !monitoringProfileIds.Contains(monitoringProfile.MonitoringProfileKey))
                .Select(monitoringProfile => monitoringProfile.MonitoringProfileKey)
                .ToList()
                .ForEach(this.MonitoringProfileDatabase.Delete);

            this.MonitoringProfiles.ForEach(monitoringProfile => monitoringProfile.Save());
        }

        private string GetValidationError(MonitoringProfileViewModel monitoringProfile)
        {
            if (monitoringProfile != null)
            {
                if (monitoringProfile.ValidationError != null)
                {
                    return monitoringProfile.ValidationError;
                }

                // A name that exactly matches another listed profile's name is rejected, even when
                // the profile reports no error of its own.
                if (this.MonitoringProfiles.Where(s => s != monitoringProfile).Any(mp => mp.Name.Value == monitoringProfile.Name.Value))
                {
                    return "Profile name is invalid or in use".Translate(3050);
                }
            }

            return null;
        }

        private string GetUniqueName()
        {
            return this.MonitoringProfiles.Select(s => s.Name.Value).GetUniqueName(25);
        }

        private void OnMonitoringProfilesCurrentChanging(object sender, CancelEventArgs e)
        {
            // A failed validation cancels the switch, so the invalid profile stays current.
            e.Cancel = !this.ValidateCurrent();
        }

        private void OnMonitoringProfilesCurrentChanged(object sender, EventArgs e)
        {
            // Both commands' can-execute states depend on Current, so they are refreshed here.
            this.DeleteCommand.RaiseCanExecuteChanged();
            this.CopyCommand.RaiseCanExecuteChanged();

            if (this.MonitoringProfiles.Current != null)
            {
                // Flags the newly current profile for test monitoring. A warning is shown when the
                // flag is set and the profile is not the monitor-all profile.
                this.MonitoringProfiles.Current.IsUsedForTestMonitoring = this.IsTestMonitoringConfiguredOnActiveProfile;

                if (this.MonitoringProfiles.Current.IsUsedForTestMonitoring && !this.MonitoringProfiles.Current.IsMonitorAll)
                {
                    this.DialogService.OpenMessage(MLStrings.ProhibitActiveProfileEditingValidationMessage, "");
                }
            }
        }

        /// <summary>
        /// The class also implements the non-generic IComparer by casting both arguments. A null
        /// profile compares as a null name, which sorts first.
        /// </summary>
        private sealed class MonitoringProfileViewModelComparer : IComparer<MonitoringProfileViewModel>, System.Collections.IComparer
        {
            public int Compare(MonitoringProfileViewModel x, MonitoringProfileViewModel y)
            {
                return string.Compare(x?.Name.Value, y?.Name.Value, StringComparison.OrdinalIgnoreCase);
            }

            public int Compare(object x, object y)
            {
                return this.Compare((MonitoringProfileViewModel)x, (MonitoringProfileViewModel)y);
            }
        }
    }
}
