namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    ///  This class specifies a view model associated with a NavigationElementDisplay value.
    /// </summary>
    ///
    internal sealed class NavigationElementDisplayViewModel : NamedEnumViewModel<NavigationElementDisplay>
    {
        #region Constructors
        /// <summary>
        ///  Creates a new exemplar.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <param name="name">The localized name for the enum value.</param>
        public NavigationElementDisplayViewModel(NavigationElementDisplay value, string name) : base(value, name)
        {
        }
        #endregion
    }
}
