/*
 * Keeps an editable list of signs, ordered by a name comparer, and writes it to the database only
 * on Save. Load builds one SignDatabase from the data store, wraps each stored sign in a
 * SignViewModel that shares it, and hooks the list's selection events. Unload unhooks those events
 * and empties the list. Add, a selection change and Save each first run ValidateCurrent, which
 * shows any error and stops the step. Save removes stored signs whose key is no longer listed,
 * then lets each listed sign save itself.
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
    /// Edits the list of signs in memory; changes reach the database only through Save.
    /// </summary>
    internal sealed class SignsViewModel : BindableBase
    {
        public SignsViewModel(IPromptDialog dialogService, IDataStore dataStore)
        {
            DialogService = dialogService;
            DataStore = dataStore;
            LoadCommand = new DelegateCommand(Load);
            UnloadCommand = new DelegateCommand(Unload);
            AddCommand = new DelegateCommand(Add);
            // Delete is enabled only while a sign is selected; OnSignsCurrentChanged re-raises
            // CanExecuteChanged so the button follows the selection.
            DeleteCommand = new DelegateCommand(Delete, () => Signs.Current != null);
            SaveCommand = new DelegateCancelCommand(Save);
        }

        /// <summary>
        /// The comparer orders signs by name, ignoring case.
        /// </summary>
        public SelectorListViewModel<SignViewModel> Signs { get; } = new SelectorListViewModel<SignViewModel>(new SignViewModelComparer());

        private IDataStore DataStore { get; }
        private IPromptDialog DialogService { get; }
        /// <summary>
        /// Set by Load and shared with every SignViewModel built there or by Add.
        /// </summary>
        private SignDatabase Database { get; set; }

        public ICommand LoadCommand { get; }
        public ICommand UnloadCommand { get; }
        public ICommand AddCommand { get; }
        public DelegateCommand DeleteCommand { get; }
        public ICancelCommand SaveCommand { get; }

        private void Load()
        {
            Database = new SignDatabase(DataStore.MatrixDb, DataStore.MstStatDb);
            // CurrentChanging is subscribed after Initialize, so the first selection is not
            // validated.
            Signs.CurrentChanged += OnSignsCurrentChanged;
            Signs.Initialize(Database.GetSigns().Select(sign => new SignViewModel(Database, sign)));
            Signs.CurrentChanging += OnSignsCurrentChanging;
        }

        private void Unload()
        {
            // The handlers are removed before Clear, so no selection event from emptying the list
            // reaches validation or its message box.
            Signs.CurrentChanging -= OnSignsCurrentChanging;
            Signs.CurrentChanged -= OnSignsCurrentChanged;
            Signs.Clear();
        }

        private void Add()
        {
            if (!ValidateCurrent())
            {
                return;
            }

            // The default name comes from GetUniqueName over the names already listed.
            var sign = new SignViewModel(Database, Signs.Select(s => s.Name.Value).GetUniqueName(50));
            Signs.Add(sign);
            Signs.Current = sign;
        }

        private void Delete()
        {
            // Only the list changes; the row is deleted on Save.
            if (DialogService.YesNo("Are you sure you want to delete %1?".Translate(5172, Signs.Current.Name.Value), ""))
            {
                Signs.Remove(Signs.Current);
            }
        }

        private bool ValidateCurrent()
        {
            // With no sign selected GetValidationError returns null, so an empty list always
            // passes.
            var validationError = GetValidationError(Signs.Current);
            if (validationError != null)
            {
                DialogService.OpenMessage(validationError, "");
            }

            return validationError == null;
        }

        private bool Save(bool _)
        {
            if (!ValidateCurrent())
            {
                return false;
            }

            // Stored signs whose key left the list are deleted (by address) before the rest save.
            var signIds = Signs.Select(s => s.Id).ToHashSet();
            // ToList reads every stored sign before any delete runs. For example, with stored keys
            // 4, 7 and 9 and listed Ids 4 and 9, only sign 7 is deleted, by its IP address.
            Database.GetSigns()
                .Where(sign => !signIds.Contains(sign.OutputKey))
                .Select(sign => sign.IPAddress)
                .ToList()
                .ForEach(Database.Delete);

            Signs.ForEach(sign => sign.Save());
            return true;
        }

        private string GetValidationError(SignViewModel sign)
        {
            // No selection means nothing to check.
            if (sign == null)
            {
                return null;
            }

            // A sign is found by its address, so two signs can't share one.
            return sign.ValidationError
                ?? (Signs.Where(s => s != sign).Any(s => s.IpAddress.Value == sign.IpAddress.Value) ? "A sign with this IP address already exists".Translate() : null);
        }

        private void OnSignsCurrentChanging(object sender, CancelEventArgs e)
        {
            // Keeps the selection on an invalid sign until it is fixed.
            e.Cancel = !ValidateCurrent();
        }

        private void OnSignsCurrentChanged(object sender, EventArgs e)
        {
            DeleteCommand.RaiseCanExecuteChanged();
        }

        private sealed class SignViewModelComparer : IComparer<SignViewModel>, IComparer
        {
            /// <summary>
            /// string.Compare orders a null name before any string, so a null sign sorts first.
            /// </summary>
            public int Compare(SignViewModel x, SignViewModel y) => string.Compare(x?.Name.Value, y?.Name.Value, StringComparison.OrdinalIgnoreCase);

            /// <summary>
            /// The non-generic overload casts and reuses the typed comparison.
            /// </summary>
            public int Compare(object x, object y) => Compare((SignViewModel)x, (SignViewModel)y);
        }
    }
}
