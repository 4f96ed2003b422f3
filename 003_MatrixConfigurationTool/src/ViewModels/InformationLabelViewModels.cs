using System.Collections.Generic;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A chemical that a label can show, keyed by its chemical key.
    /// </summary>
    internal sealed class InformationLabelChemicalViewModel : NamedValueViewModel
    {
        public InformationLabelChemicalViewModel(DbChemical chemical)
            : base(chemical.ChemicalKey, chemical.Name)
        {
        }
    }

    /// <summary>
    /// Tree node for one screen on which the label is shown. A required screen is the one the
    /// editor was opened from.
    /// </summary>
    internal sealed class InformationLabelScreenViewModel : NamedValueViewModel, ISelectable
    {
        private bool _isExpanded;

        private bool _isSelected;

        public InformationLabelScreenViewModel(DbScreen screen, InformationLabelScreenViewModel parent)
            : base(screen.ScreenKey, screen.Description)
        {
            Parent = parent;
        }

        public ICollection<InformationLabelScreenViewModel> Screens { get; } = new List<InformationLabelScreenViewModel>();

        public InformationLabelScreenViewModel Parent { get; }

        public bool IsRequired { get; set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }

    /// <summary>
    /// A named text of the label.
    /// </summary>
    internal sealed class InformationLabelPropertyViewModel : NamedTextViewModel
    {
        public InformationLabelPropertyViewModel()
            : base(0, null, null)
        {
        }

        public InformationLabelPropertyViewModel(DbIconProperty property)
            : base(property.IconPropertyKey, property.PropertyName, property.PropertyValue)
        {
        }
    }

    /// <summary>
    /// The screen whose properties the label shows, keyed by its screen key.
    /// </summary>
    internal sealed class InformationLabelLinkedScreenViewModel : NamedValueViewModel
    {
        public InformationLabelLinkedScreenViewModel(DbScreen screen)
            : base(screen.ScreenKey, screen.Description)
        {
        }
    }

    /// <summary>
    /// A property of the linked screen, ticked when the label shows it.
    /// </summary>
    internal sealed class InformationLabelScreenPropertyViewModel : BindableBase
    {
        private bool _isLinked;

        public InformationLabelScreenPropertyViewModel(DbScreenProperty property, bool isLinked)
        {
            Id = property.ScreenPropertyKey;
            Name = property.PropertyName;
            Value = property.PropertyValue;
            _isLinked = isLinked;
        }

        public int Id { get; }

        public string Name { get; }

        public string Value { get; }

        public bool IsLinked
        {
            get { return _isLinked; }
            set { SetProperty(ref _isLinked, value); }
        }
    }
}
