/*
 * Backs a dialog for ticking which status classes to filter on, with one checkable entry per class
 * name. Save and Cancel both raise Exit, and only Save sets IsSaved first, so the owner reads
 * IsSaved after Exit to know whether to apply the ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Matrix.Common;

namespace Matrix.Workstation.History.ViewModels {

    internal sealed class HistoryStatusClassesWindowViewModel {

        public HistoryStatusClassesWindowViewModel(IEnumerable<StatusClass> statusClasses) {
            StatusClassess = (from sc in statusClasses
                              select new StatusClassFilterViewModel(sc.Name)).ToList();

            SaveCommand = new DelegateCommand(() => {
                IsSaved = true;
                Exit?.Invoke(this, EventArgs.Empty);
            });

            // The bulk toggles rewrite IsChecked on every entry and leave IsSaved untouched.
            DeselectAllCommand = new DelegateCommand(() => {
                StatusClassess.ForEach(sc => sc.IsChecked = false);
            });

            SelectAllCommand = new DelegateCommand(() => {
                StatusClassess.ForEach(sc => sc.IsChecked = true);
            });

            CancelCommand = new DelegateCommand(() => Exit?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler Exit;

        public bool IsSaved { get; private set; }

        public ICommand SaveCommand { get; }

        public ICommand DeselectAllCommand { get; }

        public ICommand SelectAllCommand { get; }

        public ICommand CancelCommand { get; }

        public ICollection<StatusClassFilterViewModel> StatusClassess { get; }
    }
}
