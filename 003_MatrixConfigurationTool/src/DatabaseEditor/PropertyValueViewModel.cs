using System;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// The value of one property of a database item, as a grid cell edits it. It is dirty while it
    /// differs from the value it was loaded with.
    /// </summary>
    internal abstract class PropertyValueViewModel<T> : BindableBase, IPropertyValueViewModel
    {
        private T _value;

        protected PropertyValueViewModel(T value)
        {
            _value = value;
            LoadedValue = value;
        }

        /// <inheritdoc />
        public event EventHandler<object> Changed;

        private T LoadedValue { get; }

        /// <summary>
        /// The grid edits the value here; a value that SetValue refuses leaves it unchanged.
        /// </summary>
        public T Value
        {
            get => _value;
            set
            {
                if (!SetValue(value))
                {
                    RaisePropertyChanged();
                }
            }
        }

        object IPropertyValueViewModel.Value => Value;

        public virtual bool IsDirty => !Equals(Value, LoadedValue);

        /// <summary>
        /// Changed is raised with the old value when the value changed.
        /// </summary>
        public bool SetValue(object value)
        {
            var oldValue = _value;
            if (!TryConvert(value, out var newValue) || !SetProperty(ref _value, newValue, nameof(Value)))
            {
                return false;
            }

            Changed?.Invoke(this, oldValue);
            return true;
        }

        /// <summary>Nothing is cleared unless the kind of value allows it.</summary>
        public virtual bool ClearValue() => false;

        /// <summary>Whether the value can be taken, and as what.</summary>
        protected abstract bool TryConvert(object value, out T result);

        public override string ToString() => Value?.ToString() ?? string.Empty;
    }
}
