using System.Collections.ObjectModel;
using System.Linq;
using Infragistics.Collections;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A screen of the floor-plan screen tree, with its child screens and the icons placed on it.
    /// </summary>
    internal sealed class FloorplanScreenViewModel : BindableBase, IStringSerializable
    {
        private string _name;
        private string _backgroundImage;
        private bool _isSelected;
        private bool _isExpanded;

        public FloorplanScreenViewModel(DbScreen screen, FloorplanScreenTreeViewModel tree)
        {
            this.Tree = tree;
            this.Id = screen.ScreenKey;
            this._name = screen.Description;
            this._backgroundImage = tree.GetBackgroundFilePath(screen.BackgroundImage);

            // Every screen added to the children, also by a batch, gets this screen as its parent.
            this.Screens.CollectionChanged += (s, e) => this.Screens.ForEach(c => c.Parent = this);
        }

        public FloorplanScreenTreeViewModel Tree { get; }

        public int Id { get; }

        public string Name
        {
            get => this._name;
            set => this.SetProperty(ref this._name, value);
        }

        /// <summary>
        /// The full path of the background file.
        /// </summary>
        public string BackgroundImage
        {
            get => this._backgroundImage;
            set => this.SetProperty(ref this._backgroundImage, value);
        }

        /// <summary>
        /// Null for the home screen.
        /// </summary>
        public FloorplanScreenViewModel Parent { get; private set; }

        /// <summary>
        /// The home screen is level 1.
        /// </summary>
        public int ScreenLevel => this.Parent == null ? 1 : this.Parent.ScreenLevel + 1;

        public ObservableCollectionExtended<FloorplanScreenViewModel> Screens { get; } = new ObservableCollectionExtended<FloorplanScreenViewModel>();

        public ObservableCollection<FloorplanIconViewModel> Icons { get; } = new ObservableCollection<FloorplanIconViewModel>();

        /// <summary>
        /// Selecting a screen makes it the tree's selected screen.
        /// </summary>
        public bool IsSelected
        {
            get => this._isSelected;
            set
            {
                if (this.SetProperty(ref this._isSelected, value) && value)
                {
                    // One screen is selected at a time, also when the selection is set from code.
                    this.Tree.AllScreens.Where(s => s != this && s.IsSelected).ToList().ForEach(s => s.IsSelected = false);
                    this.Tree.SelectedScreen = this;
                }
            }
        }

        public bool IsExpanded
        {
            get => this._isExpanded;
            set => this.SetProperty(ref this._isExpanded, value);
        }

        public bool IsDescendantOf(FloorplanScreenViewModel screen)
        {
            return this.Parent.Flatten(s => s.Parent).Contains(screen);
        }

        public void Remove()
        {
            this.Parent.Screens.Remove(this);
        }

        /// <summary>
        /// Tells the bindings that the levels of this screen and its subtree changed after a move.
        /// </summary>
        public void UpdateAncestry()
        {
            this.Flatten(s => s.Screens).ForEach(s => s.RaisePropertyChanged(nameof(this.ScreenLevel)));
        }

        public string Serialize()
        {
            return this.Tree.SerializeScreen(this);
        }
    }
}
