/*
 * Holds a WPF colour setting edited through a colour dialog. `SetCommand` opens the dialog with
 * the current colour converted to a drawing colour. A chosen colour is converted back and stored,
 * and cancelling leaves the value unchanged. Dirty means the colour is not `Equals` to the
 * committed one.
 */
using System;
using System.Windows.Input;
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class ColorViewModel : ValueViewModel<System.Windows.Media.Color>
    {

        public ColorViewModel(System.Windows.Media.Color value, IFileDialog colorDialog, Action valueChanged = null)
            : base(value, valueChanged)
        {

            this.ColorDialog = colorDialog;
            this.SetCommand = new DelegateCommand(this.Set);
        }


        private IFileDialog ColorDialog { get; }

        public ICommand SetCommand { get; }


        public override bool IsDirty
        {
            get { return !this.Value.Equals(this.CommittedValue); }
        }


        private void Set()
        {
            // `GetColor` returns a nullable colour, and no value means the dialog was dismissed.
            var color = this.ColorDialog.GetColor(this.Value.ToDrawingColor());
            if (color.HasValue)
            {
                this.Value = color.Value.ToColor();
            }
        }


    }


}
