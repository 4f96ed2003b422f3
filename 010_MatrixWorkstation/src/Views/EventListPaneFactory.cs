/*
 * Creates event list panes by combining the caller's display configuration and event source with
 * services injected into the factory once. Each Create call builds a fresh view model and wraps it
 * in a new pane. Panes therefore share the services but never share view model state.
 */
using Matrix.Common;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
  internal sealed class EventListPaneFactory
  {
    /// <summary>
    /// Dependencies are stored unchanged and reused for every pane. The client controller parameter
    /// is kept under the name ClientTransport and passed to each view model.
    /// </summary>
    public EventListPaneFactory(EventListReportPrinter eventListReportPrinter, WorkstationData workstationData, IMatrixDataCache matrixDataCache, IEventAggregator eventAggregator, IClientController clientTransport, CommandLogger commandLogger, IUserLoginService userLoginService, KeyPermissions keyPermissions, IPromptDialog promptDialog, DeviceContextMenuViewModelFactory deviceContextMenuViewModelFactory)
    {
      EventListReportPrinter = eventListReportPrinter;
      WorkstationData = workstationData;
      MatrixDataCache = matrixDataCache;
      EventAggregator = eventAggregator;
      ClientTransport = clientTransport;
      CommandLogger = commandLogger;
      UserLoginService = userLoginService;
      KeyPermissions = keyPermissions;
      PromptDialog = promptDialog;
      DeviceContextMenuViewModelFactory = deviceContextMenuViewModelFactory;
    }

    private EventListReportPrinter EventListReportPrinter { get; }

    private WorkstationData WorkstationData { get; }

    private IMatrixDataCache MatrixDataCache { get; }

    private IEventAggregator EventAggregator { get; }

    private IClientController ClientTransport { get; }

    private CommandLogger CommandLogger { get; }

    private IUserLoginService UserLoginService { get; }

    private KeyPermissions KeyPermissions { get; }

    private IPromptDialog PromptDialog { get; }

    private DeviceContextMenuViewModelFactory DeviceContextMenuViewModelFactory { get; }

    public EventListPane Create(EventListDisplayConfiguration configuration, IEventListEventSource eventSource)
    {
      // The arguments follow the view model constructor's order. The shared services come first,
      // and the per-pane event source and configuration come last.
      var viewModel = new EventListPaneViewModel(MatrixDataCache, EventAggregator, EventListReportPrinter, 
        WorkstationData, DeviceContextMenuViewModelFactory, ClientTransport, CommandLogger, 
        UserLoginService, KeyPermissions, PromptDialog, eventSource, configuration);
      
      // The pane gets its view model already built, so the configuration and event source are
      // fixed when it is constructed.
      return new EventListPane(viewModel);
    }
  }
}
