using System;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// A value of an enum; dirty while it differs from the committed value.
    /// </summary>
    internal sealed class EnumViewModel<T> : ValueViewModel<T>
        where T : struct, Enum
    {
        public EnumViewModel(T value, Action valueChanged = null) : base(value, valueChanged)
        {
        }

        public override bool IsDirty => !Value.Equals(CommittedValue);
    }
}
