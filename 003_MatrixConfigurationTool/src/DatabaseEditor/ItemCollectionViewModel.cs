/*
 * Base for one editor grid. Load sets the column definitions and then lets the derived class read
 * its rows, which it passes to AddRange. AddRange hooks the Changed event of every value reachable
 * through a column path, so each edit pushes an Undo entry, and UndoCommand pops and reverts the
 * newest one. Unload saves through the derived Save only when some item is dirty, then drops the
 * items and the undo history.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// One grid of the database editor: the items a query loads, their columns, and the undo of
    /// their edits. Unloading saves what changed.
    /// </summary>
    internal abstract class ItemCollectionViewModel<T> : BindableBase, IItemCollectionViewModel, IEnumerable<T>
        where T : ItemViewModel
    {
        private readonly ObservableCollection<T> _items = new ObservableCollection<T>();

        private readonly Stack<Undo> _undos = new Stack<Undo>();

        private IEnumerable<PropertyDefinitionViewModel> _itemProperties = Enumerable.Empty<PropertyDefinitionViewModel>();

        /// <summary>
        /// Set while an undo runs, so the changes it makes are not recorded as new edits.
        /// </summary>
        private bool _isUndoing;

        protected ItemCollectionViewModel(DaoDatabase database, string name)
        {
            Database = database;
            Name = name;
            // Enabled only while at least one entry is waiting.
            UndoCommand = new DelegateCommand(ExecuteUndo, () => _undos.Count > 0);
        }

        protected DaoDatabase Database { get; }

        public string Name { get; }

        public IEnumerable<PropertyDefinitionViewModel> ItemProperties
        {
            get => _itemProperties;
            private set => SetProperty(ref _itemProperties, value);
        }

        public IEnumerable<ItemViewModel> Items => _items;

        public DelegateCommand UndoCommand { get; }

        public bool IsDirty => _items.Any(item => item.IsDirty);

        public void Load()
        {
            // Materialized before LoadInternal, because AddRange reads it to hook each column's
            // value.
            ItemProperties = GetItemProperties().ToList();
            LoadInternal();
        }

        public void Unload()
        {
            if (IsDirty)
            {
                Save();
            }

            _items.Clear();
            _undos.Clear();
            UndoCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The single edits that the entry also holds (a paste reports each cell as it changes it)
        /// are replaced by it.
        /// </summary>
        public void AddUndo(Undo undo)
        {
            // For example, a paste of three cells first records three single edits and then one
            // entry holding all three. The three are popped, so one undo reverts the whole paste.
            while (_undos.Count > 0 && _undos.Peek().IsPartOf(undo))
            {
                _undos.Pop();
            }

            _undos.Push(undo);
            UndoCommand.RaiseCanExecuteChanged();
        }

        public override string ToString() => Name;

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Adds the items; each edit of a value in a column is recorded for undo.
        /// </summary>
        protected void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                _items.Add(item);
                // Values not shown in any column, and paths that give null or no
                // IPropertyValueViewModel, are not tracked for undo.
                foreach (var value in ItemProperties.Select(property => item.GetValue(property.PropertyPath)).OfType<IPropertyValueViewModel>())
                {
                    value.Changed += OnValueChanged;
                }
            }
        }

        protected abstract void LoadInternal();

        protected abstract IEnumerable<PropertyDefinitionViewModel> GetItemProperties();

        protected abstract void Save();

        private void OnValueChanged(object sender, object oldValue)
        {
            if (!_isUndoing)
            {
                AddUndo(new Undo(new PropertyChange((IPropertyValueViewModel)sender, oldValue)));
            }
        }

        private void ExecuteUndo()
        {
            _isUndoing = true;
            try
            {
                // The command's CanExecute keeps this from running on an empty stack.
                _undos.Pop().Execute();
            }
            finally
            {
                // The flag is cleared in finally so that a failing undo does not stop later edits
                // from being recorded.
                _isUndoing = false;
            }

            UndoCommand.RaiseCanExecuteChanged();
        }
    }
}
