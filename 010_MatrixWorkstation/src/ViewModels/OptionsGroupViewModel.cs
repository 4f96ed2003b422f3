/*
 * Base for one page of option settings. Load runs the page's LoadData and then clears HasChanges.
 * Save runs SaveData and clears HasChanges only on success. Change sets HasChanges whenever a
 * bound property really changes.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Prism.Mvvm;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Matrix.Workstation.ViewModels
{
    internal abstract class OptionsGroupViewModel : BindableBase
    {
        public abstract string Header { get; }
        protected OptionsGroupViewModel(
            IDialogService dialogService)
        {
            DialogService = dialogService;
        }

        protected IDialogService DialogService { get; set; }
        private bool _hasChanges;
        protected abstract string SaveMessage { get; }

        public bool IsEnabled { get; set; } = true;

        public bool HasChanges
        {
            get => _hasChanges;
            set => SetProperty(ref _hasChanges, value);
        }

        public bool RequestSaveChanges()
        {
            return DialogService.OpenPrompt(SaveMessage, "Record Changes Request".Translate());
        }

        /// <summary>
        /// Sets HasChanges only when SetProperty reports a new value; assigning the same value
        /// leaves it untouched.
        /// </summary>
        protected bool Change<T>(ref T storage, T value, [CallerMemberName] string propertyName = "")
        {
            var hasChanged = SetProperty(ref storage, value, propertyName);
            if (hasChanged)
            {
                HasChanges = true;
            }

            return hasChanged;
        }

        /// <summary>
        /// The expression body must be a member access, otherwise the cast throws.
        /// </summary>
        protected bool Change<T>(ref T storage, T value, System.Linq.Expressions.Expression<System.Func<T>> property) => Change(ref storage, value, ((System.Linq.Expressions.MemberExpression)property.Body).Member.Name);

        public void Load()
        {
            LoadData();
            HasChanges = false;
        }

        public bool Save()
        {
            var success = SaveData();
            // Stays true when SaveData reports failure, so the edits remain pending.
            HasChanges &= !success;
            return success;
        }

        protected abstract void LoadData();
        protected abstract bool SaveData();

        protected SampleFieldValueReader GetSampleFieldOutput(IOutputFormat outputFormat)
        {
            // Uses the value of the first FireAddress custom value, or an empty string when there
            // is none.
            return new SampleFieldValueReader(outputFormat.CustomValues.FirstOrDefault(v => v.StatusClassKey == StatusClassKeyEnum.FireAddress)?.Value ?? string.Empty);
        }
    }
}
