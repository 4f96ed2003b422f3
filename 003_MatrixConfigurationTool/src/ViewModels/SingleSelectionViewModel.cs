using System;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// One value chosen from a list of values. A null value at the start selects the first of the
    /// values; replacing the list later leaves the value as it is. The value is dirty while it
    /// differs from the committed one.
    /// </summary>
    internal sealed class SingleSelectionViewModel<T> : ValueViewModel<T>
    {
        private IReadOnlyCollection<T> _values;

        public SingleSelectionViewModel(T value, IReadOnlyCollection<T> values, Action valueChanged = null)
            : base(EqualityComparer<T>.Default.Equals(value, default(T)) ? values.FirstOrDefault() : value, valueChanged)
        {
            _values = values;
        }

        public IReadOnlyCollection<T> Values
        {
            get => _values;
            set => SetProperty(ref _values, value);
        }

        public override bool IsDirty => !EqualityComparer<T>.Default.Equals(Value, CommittedValue);

        /// <summary>
        /// Sets the list first, so the value is chosen among the new values.
        /// </summary>
        public void SetValues(IReadOnlyCollection<T> values, T value)
        {
            Values = values;
            Value = value;
        }

        /// <summary>
        /// Clears the selection.
        /// </summary>
        public void ResetValue()
        {
            Value = default(T);
        }
    }
}
