using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// The smoke-control schematics shown beside the screen tree; while one of its items is
    /// selected it has the focus instead of the floor plan.
    /// </summary>
    internal sealed class SmokeControlSchematicsControlViewModel : BindableBase
    {
        private object _selectedItem;

        public object SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        /// <summary>
        /// Clears the selection, as when a floor-plan screen is chosen.
        /// </summary>
        public void RemoveFocus() => SelectedItem = null;
    }
}
