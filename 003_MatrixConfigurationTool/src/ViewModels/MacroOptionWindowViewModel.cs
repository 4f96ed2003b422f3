/*
 * Backs the dialog that edits one macro option. Save reads the option's validation error, reports
 * it through the prompt dialog and sets CloseResult. A valid option is also kept in a static slot
 * that every instance shares. A later dialog for a new option reads that slot and preselects the
 * same network, node, device and action, so repeated entries start from the previous choice.
 */
using System.Linq;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
	internal sealed class MacroOptionWindowViewModel : BindableBase
	{
		public MacroOptionWindowViewModel(IPromptDialog promptDialog, MacroOptionViewModel model)
		{
			PromptDialog = promptDialog;
			MacroOption = model;
			IsMultiFunctionMacroMember = MacroOption.Owner.MultiFunctionAction.Value.Value != DbMacroMultiFunctionActionEnum.None;
			SaveCommand = new DelegateCancelCommand(Save);

			if (MacroOption.IsNew)
			{
				LoadPreviousMacroOption();
			}
		}

		private IPromptDialog PromptDialog { get; }

		/// <summary>
		/// Static, so it outlives each dialog instance for the life of the process; it stays null
		/// until the first valid save.
		/// </summary>
		private static MacroOptionViewModel StoredMacroOption { get; set; }

		public bool CloseResult { get; private set; }

		public bool IsMultiFunctionMacroMember { get; }

		public ICancelCommand SaveCommand { get; }

		public MacroOptionViewModel MacroOption { get; }

		private bool Save(bool parameter)
		{
			var validationError = MacroOption.ValidationError;

			if (validationError != null)
			{
				PromptDialog.OpenMessage(validationError, "");
			}

			// The option is remembered only when it saved without errors, so an invalid option is
			// not stored here.
			if (validationError == null)
			{
				StoredMacroOption = MacroOption;
			}

			CloseResult = validationError == null;

			return CloseResult;
		}

		private void LoadPreviousMacroOption()
		{
			if (StoredMacroOption == null)
			{
				return;
			}

			if (MacroOption.Network == null || StoredMacroOption.Network.Value == null)
			{
				return;
			}

			// Entries are matched by key fields rather than by reference, and FirstOrDefault
			// leaves the selection null when nothing matches. Each later step stops as soon as the
			// current or stored selector is missing, so the order network, node, device, action
			// matters.
			MacroOption.Network.Value = MacroOption.Network.Values
				.FirstOrDefault(net => net.NetworkNum == StoredMacroOption.Network.Value.NetworkNum);

			if (MacroOption.Node == null || StoredMacroOption.Node.Value == null)
			{
				return;
			}

			MacroOption.Node.Value = MacroOption.Node.Values
				.FirstOrDefault(node =>
					node.NetworkNum == StoredMacroOption.Node.Value.NetworkNum && node.NodeAddress == StoredMacroOption.Node.Value.NodeAddress);

			if (MacroOption.Device == null || StoredMacroOption.Device.Value == null)
			{
				return;
			}

			MacroOption.Device.Value = MacroOption.Device.Values
				.FirstOrDefault(device => device.NetworkNum == StoredMacroOption.Device.Value.NetworkNum
					&& device.NodeAddress == StoredMacroOption.Device.Value.NodeAddress
					&& device.PointAddress == StoredMacroOption.Device.Value.PointAddress);

			if (MacroOption.Action == null || StoredMacroOption.Action.Value == null)
			{
				return;
			}

			MacroOption.Action.Value = MacroOption.Action.Values.FirstOrDefault(action => action.Value == StoredMacroOption.Action.Value.Value);
		}
	}
}
