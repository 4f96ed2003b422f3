using Prism.Mvvm;

namespace Matrix.Workstation.History.ViewModels
{
    /// <summary>
    /// View model representing a tree filter item used by the history grid filter view.
    /// </summary>
    internal abstract class TreeFilterViewModel : BindableBase
    {
        /// <summary>
        /// Setting this raises PropertyChanged, and the history filter view model turns that into
        /// query changes.
        /// </summary>
        private bool _isSelected;

        /// <summary>Is this tree item applied as a filter on the grid?</summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
