/*
 * Editor window for one smoke-control zone link item, handing the base class the item and its own
 * Save method.
 */
namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class SmokeControlZoneLinkToOperationWindowViewModel : EditorViewModel<SmokeControlZoneLinkToOperationViewModel>
    {
        public SmokeControlZoneLinkToOperationWindowViewModel(SmokeControlZoneLinkToOperationViewModel item) : base(item, item.Save)
        {
        }
          
    }
}
