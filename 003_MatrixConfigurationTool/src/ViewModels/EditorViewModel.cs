using System;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Base of the editor windows. SaveCommand runs the save action and lets the window close only
    /// when it succeeds; IsSaved then stays true. CancelCommand always lets it close.
    /// </summary>
    internal abstract class EditorViewModel<T> : BindableBase
    {
        protected EditorViewModel(T item, Func<bool> save)
        {
            Item = item;
            SaveCommand = new DelegateCancelCommand(_ => IsSaved = save());
            CancelCommand = new DelegateCancelCommand(_ => true);
        }

        public T Item { get; }

        public bool IsSaved { get; private set; }

        public ICancelCommand SaveCommand { get; }

        public ICancelCommand CancelCommand { get; }
    }
}
