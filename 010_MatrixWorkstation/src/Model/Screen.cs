using System.Collections.Generic;
using Matrix.Common;

namespace Matrix.Workstation
{
    /// <summary>
    /// A floor plan of the screen tree, with its child screens and the icons placed on it.
    /// </summary>
    public interface IScreen
    {
        int Id { get; }

        string Name { get; }

        string BackgroundImage { get; }

        /// <summary>The file of the screen's one link; null when it has none or several.</summary>
        string LinkedImage { get; }

        /// <summary>The parent screen; null for the home screen.</summary>
        IScreen Parent { get; }

        IEnumerable<IScreen> Screens { get; }

        IEnumerable<Icon> Icons { get; }

        /// <summary>The names from the home screen down to this one, joined by backslashes.</summary>
        string GetScreenPath();
    }

    /// <summary>
    /// A screen as the cache loads it (not named Screen, which the Windows Forms screens use).
    /// </summary>
    public sealed class MatrixScreen : IScreen
    {
        public MatrixScreen(DbScreen screen)
        {
            Id = screen.ScreenKey;
            Name = screen.Description;
            BackgroundImage = screen.BackgroundImage;
        }

        public int Id { get; }

        public string Name { get; }

        public string BackgroundImage { get; }

        public string LinkedImage { get; internal set; }

        public IScreen Parent { get; internal set; }

        public IEnumerable<IScreen> Screens => ScreenList;

        public IEnumerable<Icon> Icons => IconList;

        internal List<MatrixScreen> ScreenList { get; } = new List<MatrixScreen>();

        internal List<Icon> IconList { get; } = new List<Icon>();

        public string GetScreenPath() => Parent == null ? Name : $@"{Parent.GetScreenPath()}\{Name}";
    }
}
