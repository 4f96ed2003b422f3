/*
 * Editable string that is valid only when IsValidIPAddress accepts it and dirty whenever it
 * differs from CommittedValue. HasValue is false for null or empty.
 */
using System;
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class IpAddressViewModel : ValueViewModel<string>
    {
        public IpAddressViewModel(string value, Action valueChanged = null) : base(value, valueChanged)
        {
        }

        public override bool IsValid => Value.IsValidIPAddress();
        public override bool IsDirty => Value != CommittedValue;
        public string InitializedValue => CommittedValue;
        public bool HasValue => string.IsNullOrEmpty(Value) == false;
    }
}
