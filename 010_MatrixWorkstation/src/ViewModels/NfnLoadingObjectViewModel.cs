using Matrix.Common;

namespace Matrix.Workstation.ViewModels
{
    /// <summary>
    /// An object used to represent a loading icon while decoding the tree.
    /// </summary>
    internal sealed class NfnLoadingObjectViewModel : NfnObjectBaseViewModel
    {
        public NfnLoadingObjectViewModel(NfnObjectBaseViewModel parent)
            : base(parent)
        {
            // This node carries no data object, only a localised name.
            Name = TranslatorExtensions.Translate("Loading...", 1160);
        }
    }
}
