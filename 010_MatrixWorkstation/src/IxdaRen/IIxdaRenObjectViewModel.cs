/*
 * A node in a browsable object tree. It links to its parent and its observable children, carries
 * observable properties, has a full path, and tracks whether it is selected, expanded and loaded.
 */
using System.Collections.ObjectModel;

namespace Matrix.Workstation.IxdaRen
{
    internal interface IIxdaRenObjectViewModel
    {
        string Name { get; }

        string Id { get; }

        IIxdaRenObjectViewModel Parent { get; }

        bool IsSelected { get; set; }

        bool IsExpanded { get; set; }

        string FullPath { get; }

        ObservableCollection<IIxdaRenObjectViewModel> Children { get; }

        ObservableCollection<IxdaRenPropertyViewModel> Properties { get; }

        bool IsLoaded { get; set; }
    }
}
