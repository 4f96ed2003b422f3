/*
 * Holds a boolean setting whose dirty state is simply whether the current value differs from the
 * committed one.
 */
using System;
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class BoolViewModel : ValueViewModel<bool>
    {

        public BoolViewModel(bool value, Action valueChanged = null)
            : base(value, valueChanged)
        {


        }


        public override bool IsDirty
        {
            get { return this.Value != this.CommittedValue; }
        }


    }


}
