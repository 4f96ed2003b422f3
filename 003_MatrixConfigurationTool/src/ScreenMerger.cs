using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Merges screens from the legacy database to the 5.1 DB
    /// </summary>
    internal sealed class ScreenMerger : DatabaseMergeStep
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenMerger" /> class.
        /// </summary>
        /// <param name="sourceDb"></param>
        /// <param name="destinationDb"></param>
        /// <param name="resourceManager"></param>
        /// <param name="progressReporter"></param>
        public ScreenMerger(IMatrixDB sourceDb, IMatrixDB destinationDb, SystemDirectoryMerger resourceManager,
            IProgressReporter progressReporter) : base(sourceDb, destinationDb, resourceManager, progressReporter)
        {
        }

        /// <summary>
        /// Imports the screens from the legacy db into MX5.1 db
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ScreenConversion> Run()
        {
            // Screens come back parent first, depth first from home, so a parent's conversion
            // always exists before any of its children are processed.
            var source = GetScreens(SourceDb);

            var conversions = new Dictionary<int, ScreenConversion>();

            source.ForEachWithProgress(old =>
            {
                // The background is copied under a unique name so it cannot overwrite an image
                // already present in the destination.
                var backgroundImage = FileSystem.CopyFileUnique(old.Screen.BackgroundImage, ds => ds.Backgrounds);

                // the home screen has no parent
                var parent = DbScreen.HomeScreenId;
                if (old.Screen.ScreenKey != DbScreen.HomeScreenId)
                {
                    // A missing parent conversion leaves the screen attached to home.
                    var parentScreen = conversions.GetValueOrDefault(old.Screen.ParentKey);
                    if (parentScreen != null)
                    {
                        // Screens at the maximum level are moved up one level by attaching them to
                        // their parent's new parent, so the destination depth limit is kept.
                        if (old.Level < DbScreen.MaxScreenLevel)
                        {
                            parent = parentScreen.New.ScreenKey;
                        }
                        else
                        {
                            parent = parentScreen.New.ParentKey;
                        }
                    }
                }

                var screen = new DbScreen();
                DestinationDb.NewScreen(ref screen, parent, old.Screen.BuildingID, old.Screen.Description, backgroundImage, old.Screen.AutoId);

                // the master file contains the Id of the screen, which will be different on the destination DB, because we don't respect the source Ids
                FileSystem.CopyFile($"screen{old.Screen.ScreenKey}.draw", $"screen{screen.ScreenKey}.draw", ds => ds.BackgroundObjects);
                // Add throws on a duplicate legacy key, so each source screen must appear only
                // once in the tree.
                conversions.Add(old.Screen.ScreenKey, new ScreenConversion(old.Screen, screen));
            }, ProgressReporter);


            return conversions.Values;
        }

        /// <summary>
        /// Gets all of the screens, including the home screen
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        private static List<DbLevelScreen> GetScreens(IMatrixDB db)
        {
            var screens = new List<DbLevelScreen>();
            void GetScreensRecursive(DbScreen screen, int level)
            {
                screens.Add(new DbLevelScreen(screen, level));
                // Each screen's child list is disposed before returning, and recursion depth
                // matches tree depth.
                using (var sdb = db.GetScreenList(screen.ScreenKey))
                {
                    foreach (var childScreen in sdb)
                    {
                        GetScreensRecursive(childScreen, level + 1);
                    }
                }
            }
            var home = default(DbScreen);
            db.GetScreen(ref home, DbScreen.HomeScreenId);
            // Home is level 1 here, so its direct children are level 2.
            GetScreensRecursive(home, 1);
            return screens;
        }

        /// <summary>
        /// Represents a screen record with its level in the hierarchy
        /// </summary>
        private sealed class DbLevelScreen
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="DbLevelScreen" /> class.
            /// </summary>
            /// <param name="screen">The screen.</param>
            /// <param name="level">The level.</param>
            public DbLevelScreen(DbScreen screen, int level)
            {
                Screen = screen;
                Level = level;
            }

            /// <summary>
            /// Gets the screen
            /// </summary>
            public DbScreen Screen { get; }

            /// <summary>
            /// Gets the hierarchy level (1 is below HOME)
            /// </summary>
            public int Level { get; }
        }
    }
}
