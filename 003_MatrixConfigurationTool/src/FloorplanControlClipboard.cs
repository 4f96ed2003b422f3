namespace Matrix.ConfigurationTool {
    using System.Collections.Generic;
    using System.Linq;
    using Honeywell.Ldc.Ui;

    /// <summary>
    /// Holds the data contexts of the icons cut or copied on the floor plan; the view model moves
    /// or copies them when they are pasted.
    /// </summary>
    internal sealed class FloorplanControlClipboard {
        public FloorplanControlClipboard(FloorplanControl floorplanControl) {
            this.FloorplanControl = floorplanControl;
        }

        private FloorplanControl FloorplanControl { get; }
        private List<object> Items { get; } = new List<object>();
        private bool IsCut { get; set; }

        public bool HasItems => this.Items.Count > 0;

        public void Cut() {
            this.Take(true);
            this.FloorplanControl.IconsCutCommand?.Execute(this.Items.ToList());
        }

        public void Copy() {
            this.Take(false);
            this.FloorplanControl.IconsCopiedCommand?.Execute(this.Items.ToList());
        }

        /// <summary>
        /// Cut items are pasted once, copied ones as often as asked.
        /// </summary>
        public void Paste() {
            this.FloorplanControl.IconsPastedCommand?.Execute(this.Items.ToList());

            if (this.IsCut) {
                this.Items.Clear();
            }
        }

        /// <summary>
        /// Drops an icon that was deleted from the plan.
        /// </summary>
        public void Remove(object dataContext) {
            this.Items.Remove(dataContext);
        }

        /// <summary>
        /// Takes the selected icons that have a data context; other drawing elements are left out.
        /// </summary>
        private void Take(bool isCut) {
            this.Items.Clear();
            this.Items.AddRange(this.FloorplanControl.SelectedElements.OfType<Icon>().Select(this.FloorplanControl.GetIconDataContext).Where(d => d != null));
            this.IsCut = isCut;
        }
    }
}
