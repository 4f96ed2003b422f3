// Stand-in (tests only) for PresentationFramework's CollectionView and ListCollectionView: the members
// that code run by the tests names (a sorted view of a list with a current item). The view is re-sorted
// on Refresh and on every change of the list; a current item that leaves the list passes to the one at
// its place.
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace System.Windows.Data
{
    /// <summary>
    /// A sorted view over a list with a current item: Refresh copies the list and sorts it by
    /// CustomSort, and each change of the list runs Refresh again, then moves a current item that
    /// left the list to the one at its old index, clamped to the end.
    /// </summary>
    public class ListCollectionView : CollectionView
    {
        public ListCollectionView(IList list) : base(list)
        {
        }

        public IComparer CustomSort { get; set; }

        protected override IComparer Comparer => CustomSort;
    }

    public class CollectionView : ICollectionView
    {
        private readonly IEnumerable list;
        private ArrayList view = new ArrayList();

        public CollectionView(IEnumerable list)
        {
            this.list = list;
            if (list is INotifyCollectionChanged changes)
            {
                changes.CollectionChanged += OnListChanged;
            }

            Refresh();
        }

        public event EventHandler CurrentChanged;

        public event CurrentChangingEventHandler CurrentChanging;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => view.Count;

        public object CurrentItem { get; private set; }

        public int CurrentPosition => CurrentItem == null ? -1 : view.IndexOf(CurrentItem);

        public bool CanFilter => false;

        public bool CanGroup => false;

        public bool CanSort => true;

        public CultureInfo Culture { get; set; }

        public Predicate<object> Filter { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<GroupDescription> GroupDescriptions => null;

        public System.Collections.ObjectModel.ReadOnlyObservableCollection<object> Groups => null;

        public bool IsCurrentAfterLast => false;

        public bool IsCurrentBeforeFirst => CurrentItem == null;

        public bool IsEmpty => view.Count == 0;

        public SortDescriptionCollection SortDescriptions { get; } = new SortDescriptionCollection();

        public IEnumerable SourceCollection => list;

        protected virtual IComparer Comparer => null;

        public int IndexOf(object item) => view.IndexOf(item);

        public object GetItemAt(int index) => view[index];

        public bool Contains(object item) => view.Contains(item);

        public void Refresh()
        {
            view = new ArrayList(list.Cast<object>().ToList());
            if (Comparer != null)
            {
                view.Sort(Comparer);
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IDisposable DeferRefresh() => throw new NotSupportedException();

        public bool MoveCurrentTo(object item) => Move(item, true);

        public bool MoveCurrentToFirst() => Move(view.Count > 0 ? view[0] : null, true);

        public bool MoveCurrentToLast() => Move(view.Count > 0 ? view[view.Count - 1] : null, true);

        /// <summary>
        /// Stepping past the last item leaves no current item and IsCurrentAfterLast false in this
        /// stub, unlike WPF, where the view is then after its last item.
        /// </summary>
        public bool MoveCurrentToNext() => MoveCurrentToPosition(CurrentPosition + 1);

        public bool MoveCurrentToPrevious() => MoveCurrentToPosition(CurrentPosition - 1);

        public bool MoveCurrentToPosition(int position) => Move(position >= 0 && position < view.Count ? view[position] : null, true);

        public IEnumerator GetEnumerator() => view.GetEnumerator();

        // A change that a listener cancels leaves the current item as it was.
        private bool Move(object item, bool cancelable)
        {
            if (!Equals(item, CurrentItem))
            {
                var args = new CurrentChangingEventArgs(cancelable);
                CurrentChanging?.Invoke(this, args);
                if (args.Cancel)
                {
                    return false;
                }

                CurrentItem = item;
                CurrentChanged?.Invoke(this, EventArgs.Empty);
            }

            return item != null;
        }

        private void OnListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var position = CurrentPosition;
            Refresh();
            if (CurrentItem != null && !view.Contains(CurrentItem))
            {
                Move(view.Count == 0 ? null : view[Math.Min(position, view.Count - 1)], false);
            }
        }
    }
}
