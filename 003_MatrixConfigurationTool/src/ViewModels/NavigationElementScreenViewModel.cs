/*
 * Node in the tree of screens offered as a navigation target, holding the screen key and
 * description plus a parent link and a child list that the caller fills. IsExpanded and IsSelected
 * notify bindings through SetProperty when they change.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Matrix.Common;
using Matrix.Common.Ui;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class NavigationElementScreenViewModel : NamedValueViewModel, ISelectable
    {
        private bool _isExpanded;

        private bool _isSelected;

        public ICollection<NavigationElementScreenViewModel> Screens { get; } = new List<NavigationElementScreenViewModel>();

        public NavigationElementScreenViewModel(DbScreen screen, NavigationElementScreenViewModel parent)
            :base(screen.ScreenKey, screen.Description)
        {
            Parent = parent;
        }

        public NavigationElementScreenViewModel Parent { get; }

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
}
