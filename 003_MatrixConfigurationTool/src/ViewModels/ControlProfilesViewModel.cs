/*
 * Lets the user browse, add, copy, delete and save control profiles in a selector list, and writes
 * to the database only on Save. Load builds a ControlProfileDatabase from the data store's two
 * databases, fills the list with one view model per stored profile and hooks the selection events.
 * Unload unhooks them and empties the list. Add, Copy, Save and every selection change first
 * validate the current profile, and stop with a message when it has an error or a duplicate name.
 * Delete only removes the list entry; UpdateDatabase later deletes stored profiles that have no
 * entry and saves the rest.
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
    internal sealed class ControlProfilesViewModel : BindableBase
        {
        /// <summary>
        /// The list gets a comparer that ranks entries by name, ignoring case, while Load supplies
        /// them ordered by Description.
        /// </summary>
        public SelectorListViewModel<ControlProfileViewModel> ControlProfiles { get; } = new(new ControlProfileViewModelComparer());

        private sealed class ControlProfileViewModelComparer : IComparer<ControlProfileViewModel>, IComparer
            {
            /// <summary>
            /// A null view model gives a null name, and string.Compare ranks null before any
            /// string, so "abc" and "ABC" compare equal and null sorts first.
            /// </summary>
            public int Compare(ControlProfileViewModel x, ControlProfileViewModel y) => string.Compare(x?.Name.Value, y?.Name.Value, StringComparison.OrdinalIgnoreCase);

            public int Compare(object x, object y) => this.Compare((ControlProfileViewModel)x, (ControlProfileViewModel)y);
            }

        private IDataStore DataStore { get; }
        private IPromptDialog DialogService { get; }

        /// <summary>
        /// Each Load creates a new instance and hands it to every profile view model built from it.
        /// </summary>
        private ControlProfileDatabase ControlProfileDatabase { get; set; }

        public ControlProfilesViewModel(IPromptDialog dialogService, IDataStore dataStore)
            {
            this.DialogService = dialogService;
            this.DataStore = dataStore;
            this.LoadCommand = new DelegateCommand(this.Load);
            this.UnloadCommand = new DelegateCommand(this.Unload);
            this.AddCommand = new DelegateCommand(this.Add);
            // Copy needs a selection, and Delete also refuses the default profile;
            // OnControlProfilesCurrentChanged re-queries both.
            this.CopyCommand = new DelegateCommand(this.Copy, () => this.ControlProfiles.Current is not null);
            this.DeleteCommand = new DelegateCommand(this.Delete, () => this.ControlProfiles.Current is not null && this.ControlProfiles.Current.IsDefault == false);
            this.SaveCommand = new DelegateCancelCommand(this.Save);
            }

        private void Load()
            {
            this.ControlProfileDatabase = new ControlProfileDatabase(this.DataStore.MatrixDb, this.DataStore.MstStatDb);
            // CurrentChanged is hooked before Initialize, so Copy and Delete availability follows
            // any selection that Initialize makes.
            this.ControlProfiles.CurrentChanged += this.OnControlProfilesCurrentChanged;
            this.ControlProfiles.Initialize(this.ControlProfileDatabase.GetControlProfiles().OrderBy(controlProfile => controlProfile.Description).Select(controlProfile => new ControlProfileViewModel(this.ControlProfileDatabase, controlProfile)));
            // CurrentChanging is hooked only after Initialize, so filling the list does not go
            // through validation.
            this.ControlProfiles.CurrentChanging += this.OnControlProfilesCurrentChanging;
            }

        private void Unload()
            {
            // Both events are unhooked before Clear, so emptying the list runs neither validation
            // nor the command refresh.
            this.ControlProfiles.CurrentChanging -= this.OnControlProfilesCurrentChanging;
            this.ControlProfiles.CurrentChanged -= this.OnControlProfilesCurrentChanged;
            this.ControlProfiles.Clear();
            }

        public ICommand LoadCommand { get; }
        public ICommand UnloadCommand { get; }
        public ICommand AddCommand { get; }
        public DelegateCommand CopyCommand { get; }
        public DelegateCommand DeleteCommand { get; }
        public ICancelCommand SaveCommand { get; }

        private void Add()
            {
            // An invalid current profile blocks the add and shows its error before any entry is
            // created.
            if (!this.ValidateCurrent())
                {
                return;
                }

            string uniqueName = this.GetUniqueName();

            var newProfile = new ControlProfileViewModel(this.ControlProfileDatabase, uniqueName);
            this.ControlProfiles.Add(newProfile);
            this.ControlProfiles.Current = newProfile;
            }

        private void Copy()
            {
            if (!this.ValidateCurrent())
                {
                return;
                }

            // Clone receives a fresh name from GetUniqueName instead of the source's name.
            var newProfile = this.ControlProfiles.Current.Clone(this.GetUniqueName());
            this.ControlProfiles.Add(newProfile);
            this.ControlProfiles.Current = newProfile;
            }

        private void Delete()
            {
            // A profile counts as in use only when its Id is above zero and some user's
            // ControlProfileKey equals it; a profile with Id 0 never triggers the warning.
            bool hasUsers = this.DataStore.MatrixDb.GetUserList().ToList().Any(u => (u.ControlProfileKey == this.ControlProfiles.Current.Id) && (this.ControlProfiles.Current.Id > 0));
            var builder = $"{"Are you sure you want to delete %1?".Translate(5172, this.ControlProfiles.Current.Name.Value)}";
            // When users are assigned, the warning line comes first, then a newline, then the
            // confirmation question.
            string message = hasUsers ? $"{"The profile being used is currently assigned to one or more user accounts.".Translate(1812)}" + $"{Environment.NewLine}{builder}" : builder;

            if (this.DialogService.YesNo(message, ""))
                {
                // Only the list entry is removed; the stored profile is deleted by UpdateDatabase
                // on the next Save.
                this.ControlProfiles.Remove(this.ControlProfiles.Current);
                }
            }

        /// <summary>
        /// A null current profile yields no error, so with nothing selected this returns true
        /// without a message.
        /// </summary>
        private bool ValidateCurrent()
            {
            string errorMessage = this.GetValidationError(this.ControlProfiles.Current);
            if (errorMessage is not null)
                {
                this.DialogService.OpenMessage(errorMessage, "");
                }

            return errorMessage is null;
            }

        /// <summary>
        /// Returns false and writes nothing when the current profile fails validation, and true
        /// once UpdateDatabase has run.
        /// </summary>
        private bool Save(bool a)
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
            // Stored profiles whose key is not in this set are deleted. For example, stored keys
            // 1, 2 and 3 with list Ids 1 and 3 delete key 2, and then every list entry saves.
            var controlProfileIds = this.ControlProfiles.Select(s => s.Id).ToHashSet();

            // ToList collects every key to delete before the first Delete runs.
            this.ControlProfileDatabase.GetControlProfiles().Where(controlProfile => !controlProfileIds.Contains(controlProfile.ControlProfileKey))
                .Select(controlProfile => controlProfile.ControlProfileKey).ToList().ForEach(this.ControlProfileDatabase.Delete);

            this.ControlProfiles.ForEach(controlProfile => controlProfile.Save());
            }

        private string GetValidationError(ControlProfileViewModel controlProfile)
            {
            if (controlProfile is not null)
                {
                var error = controlProfile.ValidationError;
                if (error is not null)
                    {
                    return error;
                    }

                // The duplicate test uses ==, which is case-sensitive, so names that differ only
                // in case pass here even though the comparer treats them as equal.
                if ((this.ControlProfiles.Where(s => s != controlProfile).Any(cp => cp.Name.Value == controlProfile.Name.Value)))
                    {
                    return "Profile name is invalid or in use".Translate(3050);
                    }
                }

            return null;
            }

        private string GetUniqueName()
            {
            return this.ControlProfiles.Select(s => s.Name.Value).GetUniqueName(25);
            }

        private void OnControlProfilesCurrentChanging(object sender, CancelEventArgs e)
            {
            // Cancels the selection change whenever the current profile fails validation, after
            // showing its error.
            e.Cancel = !this.ValidateCurrent();
            }

        private void OnControlProfilesCurrentChanged(object sender, EventArgs e)
            {
            // CanExecute for both commands reads Current, so each new selection must re-query
            // them.
            this.DeleteCommand.RaiseCanExecuteChanged();
            this.CopyCommand.RaiseCanExecuteChanged();
            }
        }
    }
