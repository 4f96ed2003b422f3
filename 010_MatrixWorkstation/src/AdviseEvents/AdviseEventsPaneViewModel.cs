/*
 * Drives the advise-events pane. Load subscribes to the repository's snapshot stream, turns each
 * snapshot into row view models and hands them to the UI thread at idle priority. Close drops that
 * subscription and empties the list. Clear and Print are enabled only while the list has rows, and
 * the Events setter re-checks that condition whenever the list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Matrix.Common;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using Prism.Mvvm;

namespace Matrix.Workstation.AdviseEvents
{
    internal sealed class AdviseEventsPaneViewModel : BindableBase
    {
        private IReadOnlyCollection<AdviseEventViewModel> _events = new AdviseEventViewModel[] { };

        public AdviseEventsPaneViewModel(
            IAdviseEventsRepository adviseEvents,
            IPromptDialog dialog,
            IEventsReportPrinter printer)
        {
            AdviseEvents = adviseEvents;
            Dialog = dialog;
            Printer = printer;
            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
            // These conditions are re-queried only from the Events setter, not automatically.
            ClearEventsCommand = new DelegateCommand(ClearEvents, () => Events.Count > 0);
            PrintCommand = new DelegateCommand(Print, () => Events.Count > 0);
        }

        private IAdviseEventsRepository AdviseEvents { get; }

        private IPromptDialog Dialog { get; }

        private IEventsReportPrinter Printer { get; }

        private System.IDisposable AdviseEventsSubscription { get; set; }

        public ICommand LoadCommand { get; }

        public ICommand CloseCommand { get; }

        public DelegateCommand ClearEventsCommand { get; }

        public DelegateCommand PrintCommand { get; }

        public IReadOnlyCollection<AdviseEventViewModel> Events
        {
            get { return _events; }
            private set
            {
                if (SetProperty(ref _events, value))
                {
                    PrintCommand.RaiseCanExecuteChanged();
                    ClearEventsCommand.RaiseCanExecuteChanged();
                }
            }
        }

        private void Load()
        {
            AdviseEventsSubscription = AdviseEvents.Updated.Select(adviseEvents =>
                    adviseEvents.Select(e => new AdviseEventViewModel(e)).ToList())
                .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                .Subscribe(adviseEvents => { Events = adviseEvents; });
        }

        private void Close()
        {
            AdviseEventsSubscription?.Dispose();
            Events = new AdviseEventViewModel[] { };
        }

        private void ClearEvents()
        {
            if (Dialog.OpenPrompt("Are you sure you want to clear all Advise Events?".Translate(), ""))
            {
                // The repository then publishes an empty snapshot. While the pane is loaded, that
                // snapshot reaches Events and disables both commands.
                AdviseEvents.Clear();
            }
        }

        private void Print()
        {
            // Take(1) prints the first snapshot Updated delivers and then ends the subscription.
            // The report is built from the model events, not from the displayed rows.
            AdviseEvents.Updated
                .Take(1)
                .Subscribe(events => Printer.Print(new[] { events.ToEventReport() }));
        }
    }
}
