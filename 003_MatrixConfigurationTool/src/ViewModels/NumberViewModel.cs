/*
 * Holds an integer setting with an optional range. Without bounds the range is the whole `int`
 * range. Dirty means the value differs from the committed one, and validity is decided by
 * `InRange` against the bounds.
 */
using System;
using Matrix.Common.Ui;
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class NumberViewModel : ValueViewModel<int>
    {

        public NumberViewModel(int value, Action valueChanged = null)
            : base(value, valueChanged)
        {

        }

        public NumberViewModel(int value, int min, int max, Action valueChanged = null)
            : base(value, valueChanged)
        {
            this.Minimum = min;
            this.Maximum = max;
        }


        /// <summary>
        /// Default used by the constructor without bounds. The bounded constructor overwrites it.
        /// </summary>
        public int Minimum { get; } = int.MinValue;

        public int Maximum { get; } = int.MaxValue;



        public override bool IsDirty
        {
            get { return this.Value != this.CommittedValue; }
        }

        public override bool IsValid
        {
            get { return this.Value.InRange(this.Minimum, this.Maximum); }
        }


    }


}
