namespace Matrix.Workstation.ViewModels
{
    using System.Collections.ObjectModel;
    using Matrix.Common;
    using Prism.Mvvm;

    /// <summary>
    /// View model representing the heading for smoke control building schematics
    /// </summary>
    internal sealed class SmokeControlBuildingSchematicModel : BindableBase
    {
        /// <summary>
        /// Parent of building nodes
        /// </summary>
        public string Name => MLStrings.SmokeControlSchematics;

        /// <summary>
        /// Backs IsSelected; changes only go through SetProperty so the tree view gets a change
        /// notification.
        /// </summary>
        private bool _isSelected;
        /// <summary>
        /// Getter and setter for display property decides whether its to be highlighted while selecting from a list
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            // SetProperty raises PropertyChanged only when the value actually differs, so setting
            // the same value again does not notify bindings.
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// List of smoke control buildings that are under the node
        /// </summary>
        public ObservableCollection<SmokeControlBuildingModel> SmokeControlBuildings { get; set; } = new ObservableCollection<SmokeControlBuildingModel>();
    }
}
