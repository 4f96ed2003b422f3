/*
 * Runs a macro after a series of gates, any of which can stop it: the UL control licence, the
 * user's point control permission, a command choice for multi-function macros, a confirmation
 * prompt, control of every target node, and the user's permission for every command. The macro is
 * logged and its commands sent through MacroCommandService only when all of them pass. Passing
 * overrideConfirmAndPermissions skips the point control, confirmation and user permission gates,
 * but not the licence or node control gates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Matrix.Common;
using Matrix.Workstation.AdviseEvents;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.Commands
{
  internal sealed class MacroExecuter
  {
    public MacroExecuter([NotNull] IDialogService dialogService, [NotNull] IUserLoginService userLoginService,
                         [NotNull] MacroCommandService macroCommandService, [NotNull] IAdviseEventReporter adviseEventReporter,
                         [NotNull] MacroCommandSelectionDialog macroCommandSelectionDialog, [NotNull] CommandLogger commandLogger,
                         [NotNull] KeyPermissions keyPermissions)
    {
      DialogService = dialogService;
      UserLoginService = userLoginService;
      MacroCommandService = macroCommandService;
      AdviseEventReporter = adviseEventReporter;
      MacroCommandSelectionDialog = macroCommandSelectionDialog;
      CommandLogger = commandLogger;
      KeyPermissions = keyPermissions;
    }

    private IDialogService DialogService { get; }
    private IUserLoginService UserLoginService { get; }
    private CommandLogger CommandLogger { get; }
    private MacroCommandService MacroCommandService { get; }
    private KeyPermissions KeyPermissions { get; }
    private IAdviseEventReporter AdviseEventReporter { get; }
    private MacroCommandSelectionDialog MacroCommandSelectionDialog { get; }

    public void Execute([NotNull] Macro macro, [CanBeNull] string source = null, bool overrideConfirmAndPermissions = false)
    {
      if (!KeyPermissions.CanUlControl)
      {
        DialogService.OpenMessage(TranslatorExtensions.Translate("Feature unavailable due to licensing", 10915), TranslatorExtensions.Translate("Macros", 1190));
        return;
      }

      // Lacking point control ends the call without any message.
      if (!overrideConfirmAndPermissions && !UserLoginService.User.Permissions.HasPointControl)
        return;

      string commandName = null;

      if (macro.MultiFunctionAction != DbMacroMultiFunctionActionEnum.Off)
      {
        commandName = MacroCommandSelectionDialog.GetCommand(macro);
        // An empty or null name means the choice window was cancelled.
        if (string.IsNullOrEmpty(commandName))
          return;
      }

      if (!overrideConfirmAndPermissions && macro.HasConfirmation &&
          !DialogService.OpenPrompt(TranslatorExtensions.Translate("Execute %1 Macro?", 6787, macro.Name), TranslatorExtensions.Translate("Confirm Macro", 725)))
        return;

      List<ClientCommand> clientCommands;

      if (string.IsNullOrEmpty(commandName))
        clientCommands = MacroCommandService.GetCommands(macro.Id, (p, o) => p.FirstOrDefault(c => c.CommandId == (int?) o.Action)).ToList();
      else
        clientCommands = MacroCommandService.GetCommands(macro.Id, (p, o) => p.FirstOrDefault(c => c.Name == commandName)).ToList();

      // Device control
      var nodes = new HashSet<INode>();
      foreach (ClientCommand clientCommand in clientCommands.Where(c => !c.HasControl))
      {
        if (!nodes.Contains(clientCommand.Target.Node))
          nodes.Add(clientCommand.Target.Node);
      }

      if (nodes.Count > 0)
      {
        string nodeList = string.Join(Environment.NewLine, nodes.Select(n => n.Network.Name + " " + n.Address));
        // Up to 10 nodes are listed by network name and address; with 11 or more, the message only
        // says that multiple nodes are needed, while the advise event below always gets the full
        // list. For example, three commands on nodes A, A and B without control give a set of two
        // nodes, and both are listed.
        if (nodes.Count < 11)
          DialogService.OpenMessage(TranslatorExtensions.Translate("To execute this macro, the Workstation requires control of these nodes: %1", 8389, nodeList),
            TranslatorExtensions.Translate("Macro %1", 8315, macro.Name));
        else
          DialogService.OpenMessage(TranslatorExtensions.Translate("To execute this macro, the Workstation requires control of multiple nodes.", 8388), TranslatorExtensions.Translate("Macro %1", 8315, macro.Name));
        AdviseEventReporter.Add(new AdviseEvent(TranslatorExtensions.Translate("Macro requires control of these nodes: %1", 8384, nodeList),
          TranslatorExtensions.Translate("Macro %1", 8315, macro.Name)));

        return;
      }

      // User permissions
      if (!overrideConfirmAndPermissions && clientCommands.Any(c => !c.HasUserPermissions))
      {
        DialogService.OpenMessage(TranslatorExtensions.Translate("Insufficient User Permissions", 10190), TranslatorExtensions.Translate("Macro %1", 8315, macro.Name));
        AdviseEventReporter.Add(new AdviseEvent(TranslatorExtensions.Translate("Insufficient User Permissions", 10190),
          TranslatorExtensions.Translate("Macro %1", 8315, macro.Name)));

        return;
      }

      // When a source is given, it replaces the user's name in the log entry.
      CommandLogger.Log(TranslatorExtensions.Translate("Macro '%1' sent by user %2", 10909, macro.Name, source ?? UserLoginService.User.NameFml));
      MacroCommandService.ExecuteCommands(clientCommands);
    }
  }
}
