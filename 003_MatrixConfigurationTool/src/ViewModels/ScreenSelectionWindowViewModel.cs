/*
 * Builds a tree of screens from the database for a selection window and reports how the window
 * closes. The constructor loads the whole tree at once, starting from the screens under the
 * home-screen parent and recursing into each screen's children by key. Close and Submit both raise
 * Exit, and only Submit sets IsSaved, so a listener reads IsSaved after Exit to tell a confirmed
 * choice from a cancel.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    using Matrix.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    internal sealed class ScreenSelectionWindowViewModel
    {
        public List<TreeScreenViewModel> Screens { get; } = new List<TreeScreenViewModel>();

        public ScreenSelectionWindowViewModel(IMatrixDB matrixDb)
        {
            MatrixDb = matrixDb;

            CloseCommand = new DelegateCommand(() => Exit?.Invoke(this, EventArgs.Empty));
            SubmitCommand = new DelegateCommand(Submit);

            LoadScreens();
        }

        public event EventHandler Exit;

        private IMatrixDB MatrixDb { get; }

        public bool IsSaved { get; private set; }

        public ICommand CloseCommand { get; }

        public ICommand SubmitCommand { get; }

        public TreeScreenViewModel SelectedScreen { get; set; }

        private void Submit()
        {
            IsSaved = true;
            Exit?.Invoke(this, EventArgs.Empty);
        }

        private void LoadScreens()
        {
            // Each list is disposed once it has been enumerated, including the lists opened at
            // every level of the recursion.
            using (var list = MatrixDb.GetScreenList(DbScreen.HomeScreenParentId))
            {
                foreach (var screen in list)
                {
                    Screens.Add(AddScreen(screen, null, 0));
                }
            }

            // Nothing is expanded if there are no top-level screens; otherwise only the first root starts
            // expanded.
            if (Screens.Count > 0)
            {
                Screens.First().IsExpanded = true;
            }
        }

        /// <summary>
        /// Depth-first. Example: root A with children B and C gives A.ChildScreens = [B, C], each
        /// with Parent A. The constructor always passes 0 as currentScreen, so only a screen whose
        /// key is 0 starts checked.
        /// </summary>
        private TreeScreenViewModel AddScreen(DbScreen dbScreen, TreeScreenViewModel parent, int currentScreen)
        {
            var screen = new TreeScreenViewModel(dbScreen, currentScreen, parent);

            using (var list = MatrixDb.GetScreenList(dbScreen.ScreenKey))
            {
                foreach (var childScreen in list)
                {
                    var tree = AddScreen(childScreen, screen, currentScreen);

                    if (tree != null)
                    {
                        screen.ChildScreens.Add(tree);
                    }
                }
            }

            return screen;
        }
    }
}
