/*
 * Edits a navigation element that either shows an icon or marks an area. It is built from an
 * existing icon row, or from a display choice for a new element. The constructor builds the whole
 * screen tree from the home screen, selects the target screen, and derives the caption and icon
 * file. OnScreenChange keeps ancestors expanded and lets the caption follow the screen. Save
 * validates and writes everything through IconDatabase, keeping the returned Id.
 */
using System.Linq;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class NavigationElementViewModel : BindableBase
    {
        public NavigationElementViewModel(DbIcon icon, IMatrixDB matrixDb, IDialogService dialogService, SystemFileLocator fileLocator)
            : this(icon, null, matrixDb, dialogService, fileLocator)
        {
        }

        public NavigationElementViewModel(NavigationElementDisplay display, IMatrixDB matrixDb, IDialogService dialogService, SystemFileLocator fileLocator)
            : this(null, display, matrixDb, dialogService, fileLocator)
        {
        }

        private NavigationElementViewModel(DbIcon? icon, NavigationElementDisplay? display, IMatrixDB matrixDb, IDialogService dialogService, SystemFileLocator fileLocator)
        {
            // A new element starts with Id 0, which Save passes to Write and then replaces with
            // the returned key.
            Id = icon?.IconKey ?? 0;
            Database = new IconDatabase(matrixDb);
            PromptDialog = dialogService;

            var displayList = new[]
            {
                new NavigationElementDisplayViewModel(NavigationElementDisplay.Icon, "Navigation Icon".Translate(6301)),
                new NavigationElementDisplayViewModel(NavigationElementDisplay.Area, "Navigation Area".Translate(10726))
            };

            // An explicit display choice wins; otherwise an icon with a blank path counts as an
            // area, so IconPath "" gives Area.
            var displayValue = display ?? (string.IsNullOrWhiteSpace(icon?.IconPath) ? NavigationElementDisplay.Area : NavigationElementDisplay.Icon);
            Display = new SingleSelectionViewModel<NavigationElementDisplayViewModel>(displayList.FirstOrDefault(d => d.Value == displayValue), displayList);

            var screen = GetHomeScreen().ToEnumerable().ToList();
            Screen = new SingleSelectionViewModel<NavigationElementScreenViewModel>(
                screen.First().Flatten(s => s.Screens).FirstOrDefault(s => s.Value == (icon?.ScreenKey ?? DbScreen.HomeScreenId)),
                screen,
                OnScreenChange);
            Screen.Value.IsSelected = true;
            screen.ForEach(s => s.IsExpanded = true);
            // PreviousScreen must be set before OnScreenChange runs, since that method compares it
            // with the current screen and reads its name.
            PreviousScreen = Screen.Value;

            Caption = new TextViewModel(icon?.Caption ?? Screen.Value.Name);

            var directory = fileLocator.GetDestination(dir => dir.Buttons);
            Icon = new FileViewModel(directory.GetIconFilePath(icon?.IconPath, "Button2.png"), directory, dialogService.FileDialog);

            // Here PreviousScreen equals the selection, so this call only expands the initial
            // screen's ancestors.
            OnScreenChange();
        }

        private IconDatabase Database { get; }

        private IPromptDialog PromptDialog { get; }

        private NavigationElementScreenViewModel PreviousScreen { get; set; }

        public int Id { get; private set; }

        public TextViewModel Caption { get; }

        public FileViewModel Icon { get; }

        public SingleSelectionViewModel<NavigationElementDisplayViewModel> Display { get; }

        public SingleSelectionViewModel<NavigationElementScreenViewModel> Screen { get; }

        private bool Validate()
        {
            if (Screen.Value == null)
            {
                PromptDialog.OpenMessage("Please select a screen.".Translate(8443), "");

                return false;
            }

            if (Display.Value.Value == NavigationElementDisplay.Icon && string.IsNullOrEmpty(Icon.FileName))
            {
                PromptDialog.OpenMessage("Please select an icon.".Translate(8442), "");

                return false;
            }

            return true;
        }

        public bool Save()
        {
            if (!Validate())
            {
                return false;
            }

            // For an area, the icon file name and caption are written as empty strings.
            Id = Database.Write(
                Id,
                Display.Value.Value == NavigationElementDisplay.Icon ? Icon.FileName : string.Empty,
                Display.Value.Value == NavigationElementDisplay.Icon ? Caption.Value : string.Empty,
                Screen.Value.Value,
                0,
                0,
                0,
                0,
                0);

            return true;
        }

        private NavigationElementScreenViewModel GetHomeScreen()
        {
            // Select is lazy, so only the first top-level screen's tree is built, and that screen
            // becomes the root.
            return Database.GetScreens()
                .Select(homeScreen => GetScreenViewModelItems(homeScreen, null))
                .First();
        }

        private void OnScreenChange()
        {
            Screen.Value.Flatten(s => s.Parent)
                .Where(s => s != Screen.Value)
                .ForEach(s => s.IsExpanded = true);

            // The caption follows the screen only while it still equals the previous screen's
            // name. With caption Home and previous screen Home, choosing Alarms sets the caption
            // to Alarms, while a caption typed as Lobby stays.
            if (PreviousScreen != Screen.Value)
            {
                if (Caption.Value == PreviousScreen.Name)
                {
                    Caption.Value = Screen.Value.Name;
                }

                PreviousScreen = Screen.Value;
            }
        }
        
        /// <summary>
        /// Recursively queries each screen's children by its key and links each child back to this
        /// node as its parent.
        /// </summary>
        private NavigationElementScreenViewModel GetScreenViewModelItems(DbScreen screen, NavigationElementScreenViewModel parent)
        {
            var navigationScreen = new NavigationElementScreenViewModel(screen, parent);
            navigationScreen.Screens.AddRange(
                Database.GetScreens(screen.ScreenKey)
                    .Select(s => GetScreenViewModelItems(s, navigationScreen)));
            return navigationScreen;
        }
    }
}
