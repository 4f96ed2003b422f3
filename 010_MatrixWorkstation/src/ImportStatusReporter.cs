/*
 * Shows a progress window for one data import and records its outcome. OnStarted must run first:
 * it stores the source, starts an empty adviser event list, builds the window on the UI dispatcher
 * and keeps the window's view model as the progress sink. The Report overloads forward percent and
 * status to that sink. OnFailure or OnSuccess persists a DataImportResult with the collected
 * events, then closes the window and clears both references, so later Report calls do nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Ui.ViewModels;
using Matrix.Workstation;
using Matrix.Workstation.DataImport;

internal sealed class ImportStatusReporter : IImportStatusReporter
{
    private IProgressReporter ProgressReporter { get; set; }
    private Window ProgressWindow { get; set; }
    private string Source { get; set; }
    private List<string> AdviserEventsDesc { get; set; }

    public void OnStarted(string source)
    {
        Source = source;
        AdviserEventsDesc = new List<string>();

        var heading = "Importing from % 1".Translate(5937, source);
        var viewModel = new ProgressWindowViewModel(heading);
        // Dispatcher.Invoke runs synchronously, so the window exists and is shown before the first
        // status is reported below.
        Application.Current.Dispatcher.Invoke(() =>
        {
            ProgressWindow = new Matrix.Common.Ui.Views.ProgressWindow(viewModel);
            ProgressWindow.Show();
        });
        ProgressReporter = viewModel;
        Report("Importing system database".Translate(5939));
    }

    public void AddAdviserEvents(string eventDesc)
    {
        // The list is created in OnStarted, so events can only be added after a start.
        AdviserEventsDesc.Add(eventDesc);
    }

    public void Report(int percent)
    {
        ProgressReporter?.SetProgress(percent);
    }

    public void Report(string status)
    {
        ProgressReporter?.SetStatus(status);
    }

    public void OnFailure(string errorMessage)
    {
        AppExecution.Current.Persistence.Add(new DataImportResult(Source, false, AdviserEventsDesc, errorMessage));
        CloseProgressWindow();
    }

    public void OnSuccess()
    {
        AppExecution.Current.Persistence.Add(new DataImportResult(Source, true, AdviserEventsDesc, null));
        CloseProgressWindow();
    }

    private void CloseProgressWindow()
    {
        // The close runs on the UI thread because the window was created there; the references are
        // cleared here so any late Report call hits the null checks instead of a closed window.
        Application.Current.InvokeUi(() => 
        {
            ProgressWindow?.Close();
        });
        ProgressWindow = null;
        ProgressReporter = null;
    }
}
