// Stand-in for Infragistics' ObservableCollectionExtended<T> (InfragisticsWPF4.v17.1): the members
// that the suite calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Infragistics.Collections
{
    /// <summary>
    /// An observable collection that also passes on the PropertyChanged of the items it holds.
    /// </summary>
    public class ObservableCollectionExtended<T> : ObservableCollection<T>
    {
        private int updateCount;

        public event EventHandler<ItemPropertyChangedEventArgs> ItemPropertyChanged;

        /// <summary>
        /// The collection's own property changes (Count, the indexer, and those a derived class raises).
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged
        {
            add => base.PropertyChanged += value;
            remove => base.PropertyChanged -= value;
        }

        public ObservableCollectionExtended()
        {
        }

        /// <summary>
        /// A collection that starts with the given items.
        /// </summary>
        public ObservableCollectionExtended(IEnumerable<T> items)
        {
            foreach (var item in items)
                Add(item);
        }

        /// <summary>
        /// Holds back the collection's change notices until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            updateCount++;
        }

        /// <summary>
        /// Ends an update; the last one gives a single Reset notice for the changes held back.
        /// </summary>
        public void EndUpdate()
        {
            if (--updateCount == 0)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Adds the items, in one update.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            BeginUpdate();
            try
            {
                foreach (var item in items)
                    Add(item);
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Replaces the items with the given ones, in one update.
        /// </summary>
        public void ReInitialize(IEnumerable<T> items)
        {
            BeginUpdate();
            try
            {
                Clear();
                foreach (var item in items)
                    Add(item);
            }
            finally
            {
                EndUpdate();
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (updateCount == 0)
                base.OnCollectionChanged(e);
        }

        protected override void InsertItem(int index, T item)
        {
            Attach(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            Detach(this[index]);
            Attach(item);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Detach(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                Detach(item);
            base.ClearItems();
        }

        private void Attach(T item)
        {
            if (item is INotifyPropertyChanged notifier)
                notifier.PropertyChanged += OnItemPropertyChanged;
        }

        private void Detach(T item)
        {
            if (item is INotifyPropertyChanged notifier)
                notifier.PropertyChanged -= OnItemPropertyChanged;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(this, new ItemPropertyChangedEventArgs(sender, e.PropertyName));
        }
    }

    /// <summary>
    /// Which property of which item of the collection changed.
    /// </summary>
    public class ItemPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public ItemPropertyChangedEventArgs(object item, string propertyName)
            : base(propertyName)
        {
            Item = item;
        }

        public object Item { get; }
    }
}
