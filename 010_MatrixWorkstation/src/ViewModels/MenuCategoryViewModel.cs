/*
 * Groups menu items under a named category and toggles its selection through a command. It keeps
 * its own visibility and its separators' visibility in step with the items' IsVisible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Collections;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class MenuCategoryViewModel : BindableBase
    {
        private bool _isSelected;
        private bool _isVisible;

        public MenuCategoryViewModel(string name, params MenuItemBaseViewModel[] menuItems)
        {
            Name = name;

            SelectCommand = new DelegateCommand(() => { IsSelected = !IsSelected; });

            // Null entries are dropped, so a missing item simply does not appear.
            var menuItemList = new ObservableCollectionExtended<MenuItemBaseViewModel>(menuItems.Where(mi => mi != null).ToList());
            Items = menuItemList;
            menuItemList.ItemPropertyChanged += OnItemPropertyChanged;

            // Runs once so visibility is right before any item changes.
            Update();
        }

        public System.Windows.Input.ICommand SelectCommand { get; }

        public string Name { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            private set { SetProperty(ref _isVisible, value); }
        }

        public IEnumerable<MenuItemBaseViewModel> Items { get; }

        private void OnItemPropertyChanged(object sender, Infragistics.Collections.ItemPropertyChangedEventArgs e)
        {
            // nameof(IsVisible) names this class's property, but it matches the item property of
            // the same name.
            if (e.PropertyName == nameof(IsVisible))
            {
                Update();
            }
        }

        private void Update()
        {
            // Checks every item, separators included.
            IsVisible = Items.Any(i => i.IsVisible);

            foreach (var separator in Items.Where(i => i is MenuSeparatorViewModel).Cast<MenuSeparatorViewModel>())
            {
                // A separator shows only if two things hold: some item between it and the previous
                // separator (or the start) is visible, and some real menu item after it is
                // visible. For example, hidden A, separator, B gives a hidden separator.
                if (Items.TakeWhile(i => i != separator)
                         .Reverse()
                         .TakeWhile(i => !(i is MenuSeparatorViewModel))
                         .Any(i => i.IsVisible))
                {
                    separator.IsVisible = Items.SkipWhile(i => i != separator).Skip(1).Any(i => (i as MenuItemViewModel)?.IsVisible ?? false);
                }
                else
                {
                    separator.IsVisible = false;
                }
            }
        }
    }
}
