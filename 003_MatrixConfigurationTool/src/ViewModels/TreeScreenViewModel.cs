/*
 * One node of the screen-selection tree, wrapping a DbScreen with its description as display text.
 * The tree builder fills Parent and ChildScreens. Only IsSelected and IsExpanded raise change
 * notifications through SetProperty. CurrentScreen marks the current screen: IsChecked starts true
 * for it and NotOnCurrentScreen is false for it.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    using System.Collections.Generic;
    using Matrix.Common;
    using Matrix.Common.Ui;
    using Prism.Mvvm;

    internal sealed class TreeScreenViewModel : BindableBase, ISelectable
    {
        private bool _isSelected;
        private bool _isExpanded;

        public List<TreeScreenViewModel> ChildScreens { get; } = new List<TreeScreenViewModel>();

        public TreeScreenViewModel(DbScreen dbScreen, int currentScreen, TreeScreenViewModel parent = null)
        {
            CurrentScreen = currentScreen;
            Parent = parent;
            Screen = new KeyedValue<DbScreen, string>(dbScreen, dbScreen.Description);
            // Example: with currentScreen 0, a screen whose key is 0 starts checked. IsChecked can
            // change later, but NotOnCurrentScreen stays fixed.
            IsChecked = dbScreen.ScreenKey == CurrentScreen;
        }

        private int CurrentScreen { get; }

        public TreeScreenViewModel Parent { get; }

        public KeyedValue<DbScreen, string> Screen { get; }

        public bool NotOnCurrentScreen => Screen.Key.ScreenKey != CurrentScreen;

        public bool IsChecked { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }
    }
}
