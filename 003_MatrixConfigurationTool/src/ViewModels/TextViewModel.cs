/*
 * Editable string that is dirty whenever Value differs from CommittedValue by exact comparison.
 * Its validity comes from the base class.
 */
using System;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal class TextViewModel : ValueViewModel<string>
    {
        public TextViewModel(string value, Action valueChanged = null) : base(value, valueChanged)
        {
        }
        
        public override bool IsDirty => Value != CommittedValue;
    }
}
