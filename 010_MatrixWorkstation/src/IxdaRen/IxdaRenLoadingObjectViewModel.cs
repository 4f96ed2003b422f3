/*
 * Stands in as the only child of a node whose subtree has not arrived, showing a translated
 * loading label. It reports itself as loaded and expanded, so it never requests anything. It
 * ignores all writes and has no id, children or properties.
 */
using System.Collections.ObjectModel;

using Matrix.Common;

namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenLoadingObjectViewModel : IIxdaRenObjectViewModel
    {
        public string Name => "Loading...".Translate(1160);
        public string Id => string.Empty;
        public IIxdaRenObjectViewModel Parent => null;
        public bool IsSelected
        {
            get => false;
            set
            {
            }
        }

        public bool IsExpanded
        {
            get => true;
            set
            {
            }
        }

        public string FullPath => string.Empty;
        public ObservableCollection<IIxdaRenObjectViewModel> Children => null;
        public ObservableCollection<IxdaRenPropertyViewModel> Properties => null;

        public bool IsLoaded
        {
            get => true;
            set
            {
            }
        }
    }
}
