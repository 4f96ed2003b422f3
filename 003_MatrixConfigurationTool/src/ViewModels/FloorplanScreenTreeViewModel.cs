/*
 * Keeps the floorplan screen tree in step with the database. Load builds the tree recursively from
 * the home screen. Add, edit, delete and drag-and-drop moves each write through DataStore.MatrixDb
 * or ConfigurationTool before they change the tree's view models. Load puts the home screen in
 * Screens as the single root, and AllScreens and Icons reach the rest of the tree by flattening
 * its children. Screen dialogs and icon creation, deletion and serialization go through
 * ConfigurationTool. ScreenUpdated reports added or edited screens, and the two selection events
 * surround each selection change.
 */
using Matrix.Common;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class FloorplanScreenTreeViewModel : BindableBase
    {
        private FloorplanScreenViewModel _selectedScreen;

        public FloorplanScreenTreeViewModel(IDataStore dataStore, IDialogService dialogService, ConfigurationToolWindowViewModel configurationTool)
        {
            this.DataStore = dataStore;
            this.DialogService = dialogService;
            this.ConfigurationTool = configurationTool;

            // CanDrop and CanDragCommand only decide whether a gesture is allowed. Drop checks
            // CanDrop again before it moves anything, so a rejected drop never reaches the
            // database.
            this.CanDropCommand = new DelegateCancelCommand<DropEventArgs>(CanDrop);
            this.CanDragCommand = new DelegateCancelCommand<FloorplanScreenViewModel>((s, _) => s != null);
            this.DropCommand = new DelegateCommand<DropEventArgs>(Drop);
        }

        public event EventHandler SelectedScreenChanging;

        public event EventHandler SelectedScreenChanged;

        public event EventHandler<FloorplanScreenUpdatedEventArgs> ScreenUpdated;

        public ObservableCollection<FloorplanScreenViewModel> Screens { get; } = new ObservableCollection<FloorplanScreenViewModel>();

        private IDataStore DataStore { get; }

        private IDialogService DialogService { get; }

        private ConfigurationToolWindowViewModel ConfigurationTool { get; }

        public ICancelCommand CanDropCommand { get; }

        public ICancelCommand CanDragCommand { get; }

        public ICommand DropCommand { get; }

        public FloorplanScreenViewModel SelectedScreen
        {
            get => this._selectedScreen;
            set
            {
                // The events fire only on a real change. SelectedScreenChanging is skipped when
                // nothing was selected before, while SelectedScreenChanged fires even when the new
                // value is null.
                if (this._selectedScreen != value)
                {
                    if (this._selectedScreen != null)
                    {
                        this.SelectedScreenChanging?.Invoke(this, EventArgs.Empty);
                    }

                    this.SetProperty(ref this._selectedScreen, value);

                    if (value != null)
                    {
                        value.IsSelected = true;
                    }

                    this.SelectedScreenChanged?.Invoke(this, EventArgs.Empty);
                }

                // This block runs even when the same screen is set again, so reselecting a screen
                // still removes schematic focus and shows the floor plan.
                if (this._selectedScreen != null)
                {
                    this.ConfigurationTool.SmokeControlSchematics.RemoveFocus();
                    value.IsSelected = true;
                    this.ConfigurationTool.FloorPlanVisibility = "Visible";
                }
            }
        }

        /// <summary>
        /// Flattens from the first root only, and yields an empty array while nothing is loaded.
        /// </summary>
        public IEnumerable<FloorplanScreenViewModel> AllScreens => Screens.GetValueAtIndexOrDefault(0)?.Flatten(s => s.Screens) ?? new FloorplanScreenViewModel[0];

        public IEnumerable<FloorplanIconViewModel> Icons => this.AllScreens.SelectMany(s => s.Icons);

        public void Load()
        {
            // The function is recursive: each screen's children come from GetScreenList with that
            // screen's key, so the whole subtree is built before the screen is returned. Batch
            // groups the child additions.
            FloorplanScreenViewModel LoadScreen(DbScreen dbScreen)
            {
                FloorplanScreenViewModel screen = new FloorplanScreenViewModel(dbScreen, this);
                using (screen.Screens.Batch())
                using (ScreenMatrixDBList dbScreens = DataStore.MatrixDb.GetScreenList(dbScreen.ScreenKey))
                {
                    screen.Screens.AddRange(dbScreens.Select(LoadScreen));
                }

                return screen;
            }

            this.Screens.Clear();
            // The home screen is fetched by its fixed id and becomes the single, expanded root.
            this.DataStore.MatrixDb.GetScreen(out DbScreen dbScreen, DbScreen.HomeScreenId);
            FloorplanScreenViewModel homeScreen = LoadScreen(dbScreen);
            homeScreen.IsExpanded = true;
            this.Screens.Add(homeScreen);
        }

        public void RefreshScreen(int screenId)
        {
            if (this.Screens != null && this.Screens.Count > 0)
            {
                // Searches the whole tree, not only the top-level screens.
                FloorplanScreenViewModel screen = this.AllScreens.Where(x => x.Id == screenId).FirstOrDefault();

                // The icons are rebuilt rather than merged. The view-model list is cleared, then
                // ConfigurationTool.CreateIcon runs for each stored icon whose ScreenKey matches.
                // An id that is not in the tree changes nothing.
                if (screen != null)
                {
                    screen.Icons.Clear();

                    DataStore.MatrixDb.GetIconScreenList().Where(x => x.ScreenKey == screenId).ForEach(x =>
                    {
                        this.ConfigurationTool.CreateIcon(x);
                    });
                }
            }
        }

        public FloorplanScreenViewModel GetScreen(int screenKey)
        {
            return this.AllScreens.FirstOrDefault(s => s.Id == screenKey);
        }

        public string GetBackgroundFilePath(string fileName)
        {
            return this.ConfigurationTool.GetBackgroundFilePath(fileName);
        }

        public void DeleteScreen(FloorplanScreenViewModel screen)
        {
            if (!this.DialogService.YesNo("Are you sure you want to delete %1?".Translate(5172, screen.Name), ""))
            {
                return;
            }

            // The database record is read before anything is removed, because the delete at the
            // end needs it.
            this.DataStore.MatrixDb.GetScreen(out DbScreen dbScreen, screen.Id);

            // Deletes the icons of the screen and of every descendant. ToList copies them first,
            // so the loop does not enumerate collections while DeleteIcon runs.
            foreach (FloorplanIconViewModel icon in screen.Flatten(s => s.Screens).SelectMany(s => s.Icons).ToList())
            {
                this.ConfigurationTool.DeleteIcon(icon, true);
            }

            // Navigation icons on other screens that lead to the deleted screen are only taken out
            // of their screens' Icons here. They are not passed to DeleteIcon.
            this.Icons.TryCast<FloorplanNavigationIconViewModel>().Where(i => i.NavigationScreenKey == screen.Id).ToList().ForEach(i =>
            {
                i.Screen.Icons.Remove(i);
            });

            this.DataStore.MatrixDb.DeleteScreen(dbScreen);
            screen.Remove();
        }

        public void AddScreen(FloorplanScreenViewModel parent)
        {
            bool batchInsert = false;
            ScreenPropertiesEditorResult result;

            // The loop repeats while the dialog reports that more screens are being added. Each
            // pass checks the depth limit again and passes batchInsert, which is false on the
            // first pass and follows the previous result after that. Cancelling the dialog ends
            // the loop.
            do
            {
                if (parent.ScreenLevel >= DbScreen.MaxScreenLevel)
                {
                    return;
                }

                result = this.ConfigurationTool.AddScreen(parent, batchInsert);

                if (!result.IsSaved)
                {
                    break;
                }

                this.DataStore.MatrixDb.GetScreen(out DbScreen dbScreen, result.Id);
                FloorplanScreenViewModel screen = new FloorplanScreenViewModel(dbScreen, this);
                parent.Screens.Add(screen);

                // isNew is true and no old name is passed, so IsNameChanged is false for
                // listeners.
                this.ScreenUpdated?.Invoke(this, new FloorplanScreenUpdatedEventArgs(screen, true, null, result.ExtractMatches));

                batchInsert = result.IsAddingMultiple;
            }
            while (result.IsAddingMultiple);
        }

        public void EditScreen(FloorplanScreenViewModel screen)
        {
            ScreenPropertiesEditorResult result = this.ConfigurationTool.EditScreen(screen);

            if (result.IsSaved)
            {
                // The old name is kept so listeners can detect a rename through IsNameChanged.
                string oldName = screen.Name;
                screen.Name = result.Name;
                screen.BackgroundImage = this.GetBackgroundFilePath(result.BackgroundImage);

                this.ScreenUpdated?.Invoke(this, new FloorplanScreenUpdatedEventArgs(screen, false, oldName, result.ExtractMatches));
            }
        }

        public string SerializeIcon(FloorplanIconViewModel icon)
        {
            return this.ConfigurationTool.SerializeIcon(icon);
        }

        public string SerializeScreen(FloorplanScreenViewModel screen)
        {
            return this.ConfigurationTool.SerializeScreen(screen);
        }

        public void DeleteIcon(FloorplanIconViewModel icon)
        {
            this.ConfigurationTool.DeleteIcon(icon, forceDelete: true);
        }

        /// <summary>
        /// A drop onto anything that is not a screen is allowed. A screen can't be dropped on
        /// itself, into its own subtree, or onto its current parent, and the home screen can't be
        /// dragged at all.
        /// </summary>
        private static bool CanDrop(DropEventArgs e, bool _)
        {
            if (!(e.DropTarget is FloorplanScreenViewModel dropTarget))
            {
                return true;
            }

            if (!(e.DragItem is FloorplanScreenViewModel dragItem))
            {
                return false;
            }

            FloorplanScreenViewModel dragScreen = dragItem;
            if (dragScreen == null || dragScreen == dropTarget || dragScreen.Id == DbScreen.HomeScreenId)
            {
                return false;
            }

            if (dropTarget.IsDescendantOf(dragScreen))
            {
                return false;
            }

            if (e.DropType == DropType.Onto && dragScreen.Parent.Id == dropTarget.Id)
            {
                return false;
            }

            // An Under drop on a collapsed or childless screen inserts the screen beside it, so
            // the depth is checked against that screen's parent. An expanded screen with children
            // takes the dragged screen as its first child instead.
            if (e.DropType == DropType.Under && (dropTarget.Screens.Count <= 0 || !dropTarget.IsExpanded))
            {
                dropTarget = dropTarget.Parent;
            }

            // The deepest moved screen must stay within MaxScreenLevel at its new depth. For
            // example, target level 2, deepest descendant level 4 and dragged level 3 give 2 + 4 -
            // 3 + 1 = 4.
            return dropTarget.ScreenLevel + dragScreen.Flatten(d => d.Screens).Max(d => d.ScreenLevel) - dragScreen.ScreenLevel + 1 <= DbScreen.MaxScreenLevel;
        }

        private void Drop(DropEventArgs e)
        {
            if (!(e.DropTarget is FloorplanScreenViewModel dropTarget) || !CanDrop(e, false))
            {
                return;
            }

            FloorplanScreenViewModel dragScreen = (FloorplanScreenViewModel)e.DragItem;

            if (e.DropType == DropType.Under)
            {
                if (dropTarget.Screens.Count > 0 && dropTarget.IsExpanded)
                {
                    this.Move(dragScreen, dropTarget, 0);
                }
                else
                {
                    // Inserts just after the target in its parent. If the dragged screen sits
                    // earlier in the same parent, removing it shifts the target up one place, so
                    // the index drops by one. In [A, B, C], dropping A under C gives 3, then 2,
                    // and after the removal [B, C] becomes [B, C, A].
                    int index = dropTarget.Parent.Screens.IndexOf(dropTarget) + 1;

                    if (dragScreen.Parent.Id == dropTarget.Parent.Id && dragScreen.Parent.Screens.IndexOf(dragScreen) < dragScreen.Parent.Screens.IndexOf(dropTarget))
                    {
                        index--;
                    }

                    this.Move(dragScreen, dropTarget.Parent, index);
                }
            }
            else if (e.DropType == DropType.Onto)
            {
                // Onto makes the screen the last child of the target.
                this.Move(dragScreen, dropTarget, dropTarget.Screens.Count);
            }
        }

        private void Move(FloorplanScreenViewModel screen, FloorplanScreenViewModel newParent, int index)
        {
            this.DataStore.MatrixDb.GetScreen(out DbScreen dbScreen, screen.Id);
            // The database gets index + 1, while the tree collection uses index itself.
            this.DataStore.MatrixDb.MoveScreen(dbScreen, newParent.Id, index + 1);

            // Selection moves to the root while the screen is detached, and moves back to the
            // screen after it is reinserted.
            this.Screens[0].IsSelected = true;

            // Collapses the moved screen. UpdateAncestry runs last, once the screen has its new
            // parent.
            screen.IsExpanded = false;
            screen.Parent.Screens.Remove(screen);
            newParent.Screens.InsertSafe(index, screen);

            screen.IsSelected = true;

            screen.UpdateAncestry();
        }
    }
}
