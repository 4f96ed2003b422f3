/*
 * Wires the acknowledge feature together when the module system calls Initialize. It builds one
 * SystemAcknowledgeCommander from the data, user, client and event-list modules. It also builds an
 * UnacknowledgedEventTimer that runs a timeout action when events stay unacknowledged, plus an
 * auto-reset link between the timer, the commander and the user login service. The commander is
 * exposed through an AcknowledgeCommandViewModel, which is registered with the view model locator
 * and bound to the F4 key. Dispose releases the three disposables it created.
 */
using System;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using Matrix.Common;
using Matrix.Common.Ui.ViewModels;
using Matrix.Workstation.AdviseEvents;
using Matrix.Workstation.Client;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Commands
{
  internal sealed class AcknowledgeModule : IModule, IDisposable
  {
    public AcknowledgeModule([NotNull] ModularizationModule modularization, [NotNull] DataModule data, [NotNull] ClientModule client,
                             [NotNull] UserModule user, [NotNull] AdviseEventModule adviseEvent, [NotNull] EventListModule eventList,
                             [NotNull] CommandModule command)
    {
      Modularization = modularization;
      Data = data;
      Client = client;
      User = user;
      AdviseEvent = adviseEvent;
      EventList = eventList;
      Command = command;
    }

    private ModularizationModule Modularization { get; }
    private DataModule Data { get; }
    private ClientModule Client { get; }
    private UserModule User { get; }
    private AdviseEventModule AdviseEvent { get; }
    private EventListModule EventList { get; }
    private CommandModule Command { get; }
    /// <summary>
    /// These three are set only by Initialize and stay null until it runs.
    /// </summary>
    private SystemAcknowledgeCommander SystemAcknowledgeCommander { get; set; }
    private UnacknowledgedEventTimer UnacknowledgedEventTimer { get; set; }
    private IDisposable UnacknowledgedEventTimerReset { get; set; }

    void IModule.Initialize()
    {
      SystemAcknowledgeCommander = new SystemAcknowledgeCommander(EventList.MainEventListService,
                                                                  Modularization.EventAggregator,
                                                                  User.UserLoginService,
                                                                  Client.ClientTransport,
                                                                  Data.SystemConfiguration,
                                                                  Data.WorkstationData,
                                                                  Data.MatrixDataCache,
                                                                  Data.KeyPermissions);

      var unacknowledgedEventTimerConfiguration = new UnacknowledgedEventTimerConfiguration(Data.WorkstationData);
      var macroExecuter = new UnacknowledgedEventTimeOutAction(Command.MacroExecuter, Data.MatrixDataCache, Data.KeyPermissions,
                                                               User.UserLoginService, AdviseEvent.AdviseEventsRepository);
      UnacknowledgedEventTimer = new UnacknowledgedEventTimer(EventList.MainEventListService, macroExecuter, unacknowledgedEventTimerConfiguration);

      // The type name is written out in full because inside this class the simple name binds to
      // the IDisposable property of the same name, not to the type that has the static AutoReset
      // method.
      UnacknowledgedEventTimerReset = Matrix.Workstation.Commands.UnacknowledgedEventTimerReset.AutoReset(UnacknowledgedEventTimer,
                                                                              SystemAcknowledgeCommander,
                                                                              User.UserLoginService);

      var viewModel = new AcknowledgeCommandViewModel(SystemAcknowledgeCommander);
      Modularization.ViewModelLocator.Register(viewModel);
      // One view model instance serves both the registered view and the F4 key command, so both
      // share a single enabled and applicable state.
      Modularization.KeyCommandCatalog.Add(new KeyCommand(Key.F4, viewModel));
    }

    public void Dispose()
    {
      // Teardown runs in reverse order of creation: first the auto-reset link, which was built
      // from the timer and the commander, then the timer, then the commander.
      UnacknowledgedEventTimerReset.Dispose();
      UnacknowledgedEventTimer?.Dispose();
      SystemAcknowledgeCommander?.Dispose();
    }
  }
}
