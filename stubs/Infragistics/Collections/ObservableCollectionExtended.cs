// Stand-in for Infragistics' ObservableCollectionExtended<T> (InfragisticsWPF4.v17.1): the members
// that the suite calls.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Infragistics.Collections
{
    /// <summary>
    /// An observable collection that also passes on the PropertyChanged of the items it holds.
    /// </summary>
    public class ObservableCollectionExtended<T> : ObservableCollection<T>
    {
        public event EventHandler<ItemPropertyChangedEventArgs> ItemPropertyChanged;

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
            ItemPropertyChanged?.Invoke(this, new ItemPropertyChangedEventArgs(e.PropertyName));
        }
    }

    /// <summary>
    /// Which property of an item of the collection changed.
    /// </summary>
    public class ItemPropertyChangedEventArgs : EventArgs
    {
        public ItemPropertyChangedEventArgs(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }
}
