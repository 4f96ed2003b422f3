/*
 * Backs a column chooser dialog that shows the given column entries sorted by name, each with a
 * visibility flag the view can bind to. Select-all and deselect-all set every flag. The list holds
 * the caller's own ColumnViewModel objects, so a flag changes on them as soon as it is edited, not
 * only on save. Save sets IsSaved before raising Exit, so an Exit handler already sees the flag.
 */
using Matrix.Common;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Matrix.Workstation.History.ViewModels
{
    internal sealed class HistoryColumnsWindowViewModel
    {
        public HistoryColumnsWindowViewModel(IEnumerable<ColumnViewModel> model)
        {
            // OrderBy copies the sequence once, so entries added to the source later do not appear
            // here.
            this.Columns = new ObservableCollection<ColumnViewModel>(model.OrderBy(c => c.Name));
            this.SaveCommand = new DelegateCommand(this.Save);
            this.DeselectAllCommand = new DelegateCommand(() => this.Columns.ForEach(c => c.IsVisible = false));
            this.SelectAllCommand = new DelegateCommand(() => this.Columns.ForEach(c => c.IsVisible = true));
        }

        public event EventHandler Exit;

        public ObservableCollection<ColumnViewModel> Columns { get; }
        public DelegateCommand SaveCommand { get; }
        public DelegateCommand DeselectAllCommand { get; }
        public DelegateCommand SelectAllCommand { get; }
        public bool IsSaved { get; private set; }

        // Private

        private void Save()
        {
            // Set before Exit so that a handler that closes the window can read IsSaved.
            this.IsSaved = true;
            this.Exit?.Invoke(this, EventArgs.Empty);
        }
    }

    internal sealed class ColumnViewModel : BindableBase
    {
        /// <summary>
        /// Written directly by the constructor, which raises no change notice; the setter goes
        /// through SetProperty, which notifies only when the value actually changes.
        /// </summary>
        private bool _isVisible;

        public ColumnViewModel(string id, string name, bool isVisible)
        {
            this.Id = id;
            this.Name = name;
            this._isVisible = isVisible;
        }

        public string Id { get; }
        public string Name { get; }
        public bool IsVisible
        {
            get { return this._isVisible; }
            set { this.SetProperty(ref this._isVisible, value); }
        }
    }
}
