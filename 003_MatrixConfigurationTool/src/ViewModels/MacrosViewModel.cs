/*
 * Lets the user browse, add, copy, delete and save macros in a selector list, and writes to the
 * database only on Save. Load builds a MacroDatabase from the matrix database and the plugin file
 * reader, fills the list and the static MacroGroups collection, and hooks the selection events.
 * Unload reverses these steps and then publishes MacrosChangedEvent. Add, Copy, Save and every
 * selection change first validate the current macro, and stop with a message on an error or a
 * duplicate name. Delete only removes the list entry; UpdateDatabase deletes stored macros that
 * are no longer listed and saves the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

using Matrix.Common;

using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class MacrosViewModel : BindableBase
        {
        /// <summary>
        /// The collection is static, so every MacrosViewModel instance shares it; Load appends the
        /// stored groups and Unload empties it for all instances.
        /// </summary>
        public static ObservableCollection<string> MacroGroups { get; } = new();

        public SelectorListViewModel<MacroViewModel> Macros { get; } = new(new MacroViewModelComparer());

        private sealed class MacroViewModelComparer : IComparer<MacroViewModel>, IComparer
            {
            /// <summary>
            /// Ranks macros by name, ignoring case, and treats a null view model as a null name
            /// that sorts first. The non-generic overload casts its arguments and throws
            /// InvalidCastException for any other type.
            /// </summary>
            public int Compare(MacroViewModel x, MacroViewModel y) => string.Compare(x?.Name.Value, y?.Name.Value, StringComparison.OrdinalIgnoreCase);

            public int Compare(object x, object y) => this.Compare((MacroViewModel)x, (MacroViewModel)y);
            }

        private IDataStore DataStore { get; }
        private IDialogService DialogService { get; }
        private IPluginFileReader PluginFileReader { get; }

        private MacroDatabase MacroDatabase { get; set; }

        private MacrosChangedEvent MacrosChangedEvent { get; }

        public MacrosViewModel(IDataStore dataStore, IDialogService dialogService, IPluginFileReader pluginFileReader, MacrosChangedEvent macrosChangedEvent)
            {
            this.DataStore = dataStore;
            this.DialogService = dialogService;
            this.PluginFileReader = pluginFileReader;
            this.MacrosChangedEvent = macrosChangedEvent;
            this.LoadCommand = new DelegateCommand(this.Load);
            this.UnloadCommand = new DelegateCommand(this.Unload);
            this.AddCommand = new DelegateCommand(this.AddMacro);
            // Both commands need only a selection; unlike a control profile, any selected macro
            // may be deleted.
            this.DeleteCommand = new DelegateCommand(this.DeleteMacro, () => this.Macros.Current is not null);
            this.CopyCommand = new DelegateCommand(this.CopyMacro, () => this.Macros.Current is not null);
            this.SaveCommand = new DelegateCancelCommand(this.Save);
            }

        private void Load()
            {
            this.MacroDatabase = new MacroDatabase(this.DataStore.MatrixDb, this.PluginFileReader);
            // CurrentChanged is hooked before Initialize, and CurrentChanging only after the list
            // and groups have loaded, so filling the list is not validated.
            this.Macros.CurrentChanged += this.OnMacrosCurrentChanged;
            this.Macros.Initialize(this.MacroDatabase.GetMacros().OrderBy(m => m.Description).Select(macro => new MacroViewModel(this.MacroDatabase, this.DialogService, macro)));
            this.MacroDatabase.GetMacroGroups().ForEach(MacroGroups.Add);
            this.Macros.CurrentChanging += this.OnMacrosCurrentChanging;
            }

        private void Unload()
            {
            // The events are unhooked before Clear, so emptying the list runs neither validation
            // nor the command refresh; the event is published last, once the list and groups are
            // empty.
            this.Macros.CurrentChanging -= this.OnMacrosCurrentChanging;
            this.Macros.CurrentChanged -= this.OnMacrosCurrentChanged;
            this.Macros.Clear();
            MacroGroups.Clear();
            this.MacrosChangedEvent.Publish();
            }

        public ICommand LoadCommand { get; }
        public ICommand UnloadCommand { get; }
        public ICommand AddCommand { get; }
        public DelegateCommand DeleteCommand { get; }
        public DelegateCommand CopyCommand { get; }
        public ICancelCommand SaveCommand { get; }

        private void AddMacro()
            {
            // An invalid current macro blocks the add and shows its error before any entry is
            // created.
            if (!this.ValidateCurrent())
                {
                return;
                }

            var newMacro = new MacroViewModel(this.MacroDatabase, this.DialogService, this.GetUniqueName());
            this.Macros.Add(newMacro);
            this.Macros.Current = newMacro;
            }

        private void CopyMacro()
            {
            if (!this.ValidateCurrent())
                {
                return;
                }

            // The clone receives a fresh name instead of the source's name.
            var newMacro = this.Macros.Current.Clone(this.GetUniqueName());
            this.Macros.Add(newMacro);
            this.Macros.Current = newMacro;
            }

        private void DeleteMacro()
            {
            if (this.DialogService.YesNo("Are you sure you want to delete %1?".Translate(5172, this.Macros.Current.Name.Value), ""))
                {
                // Only the list entry is removed; the stored macro is deleted by UpdateDatabase on
                // the next Save.
                this.Macros.Remove(this.Macros.Current);
                }
            }

        private bool ValidateCurrent()
            {
            // A null current macro yields no error, so with nothing selected this returns true
            // without a message.
            string errorMessage = this.GetValidationError(this.Macros.Current);

            if (errorMessage is not null)
                {
                this.DialogService.OpenMessage(errorMessage, "");
                }

            return errorMessage is null;
            }

        private bool Save(bool a)
            {
            if (!this.ValidateCurrent())
                {
                return false;
                }

            // Invalid actions only raise a notice; saving still goes ahead and returns true.
            if (this.Macros.Any(macro => macro.HasInvalidAction))
                {
                this.DialogService.OpenMessage("Not all macro options support these commands.".Translate(10745), "");
                }

            this.UpdateDatabase();

            return true;
            }

        private void UpdateDatabase()
            {
            // Stored macros whose MacroKey is missing from the list Ids are deleted, with ToList
            // collecting the keys before the first Delete. For example, stored keys 4 and 7 with
            // list Id 4 delete key 7, and then every list entry saves.
            var macroIds = this.Macros.Select(m => m.Id).ToHashSet();
            this.MacroDatabase.GetMacros().Where(macro => !macroIds.Contains(macro.MacroKey)).Select(macro => macro.MacroKey).ToList().ForEach(this.MacroDatabase.Delete);
            this.Macros.ForEach(macro => macro.Save());
            }

        private string GetValidationError(MacroViewModel macro)
            {
            if (macro is not null)
                {
                var error = macro.ValidationError;
                if (error is not null)
                    {
                    return error;
                    }

                // A duplicate name (case-sensitive) is returned as an error, so validation fails
                // and the save or switch is refused.
                if ((this.Macros.Where(s => s != macro).Any(m => m.Name.Value == macro.Name.Value)))
                    {
                    return "Please choose a unique name.".Translate(9607);
                    }
                }

            return null;
            }

        private string GetUniqueName()
            {
            // Draws a new name from the names of every entry now in the list, unsaved ones
            // included, and passes 20 to the extension.
            return this.Macros.Select(s => s.Name.Value).GetUniqueName(20);
            }

        private void OnMacrosCurrentChanging(object sender, CancelEventArgs e)
            {
            // Cancels the selection change when the current macro fails validation, after showing
            // its error.
            e.Cancel = !this.ValidateCurrent();
            }

        private void OnMacrosCurrentChanged(object sender, EventArgs e)
            {
            // CanExecute for both commands reads Macros.Current, so each selection change
            // re-queries them.
            this.CopyCommand.RaiseCanExecuteChanged();
            this.DeleteCommand.RaiseCanExecuteChanged();
            }
        }

    /// <summary>
    /// Passes the action value and its display name straight to the base class and adds nothing
    /// else.
    /// </summary>
    internal sealed class MacroMultiFunctionViewModel : NamedEnumViewModel<DbMacroMultiFunctionActionEnum>
        {
        public MacroMultiFunctionViewModel(DbMacroMultiFunctionActionEnum value, string name)
            : base(value, name)
            {
            }
        }
    }
