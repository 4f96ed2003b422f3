using System.Collections.Generic;

namespace Matrix.Workstation.History.ViewModels
{
    /// <summary>
    /// View model representing a screen filter item used by the history grid filter view.
    /// </summary>
    internal sealed class ScreenFilterViewModel : TreeFilterViewModel
    {
        /// <summary>
        /// A null parent marks the root screen; screen paths are built by walking these parent
        /// links upward.
        /// </summary>
        public ScreenFilterViewModel(string name, ScreenFilterViewModel parent)
        {
            Name = name;
            Parent = parent;
        }

        /// <summary>The name of this screen.</summary>
        public string Name { get; }

        /// <summary>The parent screen.</summary>
        public ScreenFilterViewModel Parent { get; }

        /// <summary>The sub screens for this screen.</summary>
        public ICollection<ScreenFilterViewModel> Screens { get; } =
            new List<ScreenFilterViewModel>();
    }
}
