namespace Matrix.ConfigurationTool {
    using System;
    using System.Linq;
    using Honeywell.Ldc.Ui;
    using Matrix.Common;

    partial class FloorplanControl {
        /// <summary>
        /// Mirrors the host's selection into the control: the selected types, which properties the
        /// toolbar may edit, the style of the selection and the commands that depend on it. The
        /// data contexts of the selected icons go to IconSelectedCommand.
        /// </summary>
        private void OnHostSelectionChange(object sender, EventArgs e) {
            if (this.CreatedHost == null) {
                return;
            }

            this.UpdateSelectedTypes();

            // The host reports the style of the selection; reading it must not write it back, nor
            // may what the toolbar resets when a Has* flag goes false.
            this.IsUpdatingSelection = true;
            var count = this.Host.SelectedElementCount;
            var mask = count > 0 ? this.Host.SelectedElementCombinedEditablePropertyMask : 0;
            this.HasTextProperties = (mask & PropType.PT_FONT) != 0;
            this.HasLineStyle = (mask & PropType.PT_LINE_STYLE) != 0;
            this.HasLineColor = (mask & PropType.PT_LINE_COLOR) != 0;
            this.HasFillColor = (mask & PropType.PT_FILL_COLOR) != 0;
            this.HasHatchStyle = (mask & PropType.PT_FILL_HATCH) != 0;
            this.HasActionProperties = count > 0;
            this.FontName = this.Host.AreaFontName;
            this.FontHeight = this.Host.AreaFontHeight;
            this.IsFontBold = this.Host.FontBold;
            this.IsFontItalicized = this.Host.FontItalic;
            this.IsFontUnderlined = this.Host.FontUnderline;
            this.LineWidth = this.Host.LineWidth;
            this.LineStyle = this.Host.LineStyle;
            this.LineColor = this.Host.LineColor.ToColor();
            this.FillColor = this.Host.FillColor.ToColor();
            this.IsFillEnabled = this.Host.FillStyle != FillStyleEnum.None;
            this.FillOpacity = this.Host.FillOpacity;
            this.HatchStyle = this.Host.HatchStyle;
            this.IsUpdatingSelection = false;

            new[] { this.CutCommand, this.CopyCommand, this.GroupCommand, this.UngroupCommand, this.MoveBackCommand, this.MoveFrontCommand,
                    this.MoveForwardCommand, this.RotateRightCommand, this.FlipHorizontalCommand, this.FlipVerticalCommand }.ForEach(c => c.RaiseCanExecuteChanged());

            this.IconSelectedCommand?.Execute(this.SelectedElements.OfType<Icon>().Select(this.GetIconDataContext).Where(d => d != null).ToList());
        }
    }
}
