/*
 * One node of the explorer tree, built from a tree item and linked to its parent and to the device
 * transport. A node with a subtree keeps a loading placeholder as its only child until it is
 * marked loaded. Expanding such a node asks the transport for its subtree.
 */
using System.Collections.ObjectModel;
using System.Text;

using Prism.Mvvm;

namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenObjectViewModel : BindableBase, IIxdaRenObjectViewModel
    {
        public IxdaRenObjectViewModel(IxdaRenTreeItem model, IIxdaRenObjectViewModel parent, IxdaRenTransport transport)
        {
            Model = model;
            Parent = parent;
            Transport = transport;
            Children = new ObservableCollection<IIxdaRenObjectViewModel>();
            Properties = new ObservableCollection<IxdaRenPropertyViewModel>();
            IsLoaded = false;
        }

        private IxdaRenTreeItem Model { get; }
        private IxdaRenTransport Transport { get; }

        public string Name => Model.Text;
        public string Id => Model.DeviceId;
        public IIxdaRenObjectViewModel Parent { get; }

        public bool IsLoaded
        {
            // A node without a subtree always counts as loaded.
            get => !Model.HasSubTree || _isLoaded;
            set
            {
                // Example: a node with a subtree starts with _isLoaded true, so the constructor's
                // IsLoaded = false counts as a change and adds the placeholder. Setting IsLoaded
                // to true later removes it. For a node without a subtree, value is forced to true
                // and nothing ever changes.
                value |= !Model.HasSubTree;
                if (_isLoaded == value)
                {
                    return;
                }

                _isLoaded = value;
                if (_isLoaded)
                {
                    // Assumes the placeholder sits at index 0. This holds because children are
                    // only added after the node is marked loaded.
                    Children.RemoveAt(0);
                }
                else
                {
                    Children.Add(new IxdaRenLoadingObjectViewModel());
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // SetProperty returns false when the value is unchanged, so a repeated expand
                // sends no request.
                if (!SetProperty(ref _isExpanded, value))
                {
                    return;
                }

                if (_isExpanded && !IsLoaded)
                {
                    Transport.RequestSubTree(Id);
                }
            }
        }

        public string FullPath
        {
            get
            {
                var builder = new StringBuilder(Name);
                for (var parent = Parent; parent != null; parent = parent.Parent)
                {
                    // Ancestor names are inserted at the front, so item C under B under root A
                    // gives A\B\C.
                    builder.Insert(0, @"\").Insert(0, parent.Name);
                }
                return builder.ToString();
            }
        }
        public ObservableCollection<IIxdaRenObjectViewModel> Children { get; }
        public ObservableCollection<IxdaRenPropertyViewModel> Properties { get; }

        private bool _isSelected;
        private bool _isExpanded;
        private bool _isLoaded = true;
    }
}
