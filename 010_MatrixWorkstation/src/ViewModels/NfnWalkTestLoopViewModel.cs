/*
 * One selectable loop in the walk-test list: a fixed id, a translated label built from the id, and
 * a bindable IsTargeted flag.
 */
using System.Globalization;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class NfnWalkTestLoopViewModel : BindableBase
    {
        private bool _isTargeted;

        public NfnWalkTestLoopViewModel(int id)
        {
            Id = id;

            // The id is formatted with the current culture before it fills the placeholder.
            Name = "Loop %1".Translate(7665, id.ToString(CultureInfo.CurrentCulture));
        }

        public int Id { get; }

        public string Name { get; }
        
        public bool IsTargeted
        {
            get => _isTargeted;
            set => SetProperty(ref _isTargeted, value);
        }
    }
}
