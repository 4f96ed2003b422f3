/*
 * Password entry with a confirmation field. An empty value counts as valid and not dirty. A
 * non-empty value must be complex, be at least eight characters and equal ConfirmValue.
 */
using System;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class PasswordViewModel : ValueViewModel<string>
    {
        private string _confirmValue = string.Empty;
        
        public PasswordViewModel(Action valueChanged = null) : base(string.Empty, valueChanged)
        {
        }
        
        public string ConfirmValue
        {
            get => _confirmValue;
            set => SetProperty(ref _confirmValue, value);
        }
        
        public override bool IsDirty => string.IsNullOrEmpty(Value) == false;
        /// <summary>
        /// For example, "abc" is invalid. An eight-character complex value becomes valid only once
        /// ConfirmValue matches it.
        /// </summary>
        public override bool IsValid => string.IsNullOrEmpty(Value) || (HasComplexValue && HasValidValue);
        public bool HasValidValue => HasRequirements && Value == ConfirmValue;
        public bool HasRequirements => Value?.Length >= 8;
        public bool HasComplexValue => PasswordComplexity.IsComplex(Value);
        /// <summary>
        /// Commit does nothing, so dirtiness depends only on Value being non-empty.
        /// </summary>
        public override void Commit()
        {
        }
        
        public void Reset()
        {
            // Only Value is cleared, and ConfirmValue keeps its text.
            Value = string.Empty;
        }
    }
}
