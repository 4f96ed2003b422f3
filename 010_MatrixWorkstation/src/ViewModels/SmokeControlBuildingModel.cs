namespace Matrix.Workstation.ViewModels
{
    using Prism.Mvvm;

    /// <summary>
    /// Represents a single smoke control building
    /// </summary>
    internal sealed  class SmokeControlBuildingModel :BindableBase
    {
        /// <summary>
        /// Instance of smoke control building
        /// </summary>
        /// <param name="id">Unique id of the smoke control building</param>
        /// <param name="name">Name of the smoke control building</param>
        public SmokeControlBuildingModel(int id, string name)
        {
            // Id and Name are set only here and have no setters, so a building's identity is fixed
            // once it is created.
            Id = id;
            Name = name;
        }
        /// <summary>
        /// Unique id of the smoke control building
        /// </summary>
        public int Id { get; }
        /// <summary>
        /// Name of smoke control building
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Selection state is the only mutable part of a building, kept separate from its fixed Id
        /// and Name.
        /// </summary>
        private bool _isSelected;
        /// <summary>
        /// Getter and setter for display property decides whether its to be highlighted while selecting from a list
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            // SetProperty skips notification when the value is unchanged, so re-selecting the same
            // building raises no event.
            set => SetProperty(ref _isSelected, value);
        }
    }
}
