using System.Windows;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    ///  This class specifies a view model for a navigation element window.
    /// </summary>
    ///
    internal sealed class NavigationElementWindowViewModel : EditorViewModel<NavigationElementViewModel>
    {
        #region Constructors
        /// <summary>
        ///  Creates a new exemplar.
        /// </summary>
        /// <param name="item">The navigation element on which the window is based.</param>
        public NavigationElementWindowViewModel(NavigationElementViewModel item) : base(item, item.Save)
        {
        }
        #endregion
    }
}
