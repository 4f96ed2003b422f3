/*
 * Text value that is valid only when it contains a non-whitespace character. Its dirtiness comes
 * from TextViewModel.
 */
using System;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class RequiredTextViewModel : TextViewModel
    {
        public RequiredTextViewModel(string value, Action valueChanged = null) : base (value, valueChanged)
        {
        }

        public override bool IsValid => string.IsNullOrWhiteSpace(Value) == false;
    }
}
