/*
 * Edits a ScreenViewModel and gives the base editor that model's Save method.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class ScreenPropertiesWindowViewModel : EditorViewModel<ScreenViewModel>
    {
        public ScreenPropertiesWindowViewModel(ScreenViewModel item) : base(item, item.Save)
        {
        }
    }
}
