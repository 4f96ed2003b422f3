/*
 * A nameless menu entry that marks a break between item groups.
 */
namespace Matrix.Workstation.ViewModels
{
    internal sealed class MenuSeparatorViewModel : MenuItemBaseViewModel
    {
        public MenuSeparatorViewModel() : base(null) { }
    }
}
