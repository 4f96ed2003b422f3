/*
 * Edits one macro and writes it to the macro database: its name, group, confirmation flag,
 * multi-function action and list of options. Option changes arrive through OnMacroOptionsChanged
 * and OnMacroOptionPropertyChanged. These handlers recompute which multi-function actions are
 * offered, based on what every option's device can execute. Save commits the field editors,
 * inserts or updates the macro row, then replaces all its option rows when the options changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Infragistics.Collections;
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
	internal sealed partial class MacroViewModel : ValidationBindableBase
	{
		public MacroViewModel(MacroDatabase database, IDialogService dialogService, string name)
			: this(database, dialogService, default(DbMacro?))
		{
			Name = new RequiredTextViewModel(name, OnChange);
		}

		private MacroViewModel(MacroViewModel clone, string name)
			: this(clone.Database, clone.DialogService, name, true)
		{
			MacroGroup = new TextViewModel(clone.MacroGroup.Value);
			RequireConfirmation = new BoolViewModel(clone.RequireConfirmation.Value);

			// Options are copied before the action list is built, because ValidCommandForOptions
			// below reads them. Handlers are attached only afterwards, so the copies do not mark
			// the collection dirty, though the clone still counts as dirty through IsNew.
			clone.MacroOptions.ForEach(option => MacroOptions.Add(option.Clone(this)));

			AddOptionCommand = new DelegateCommand(AddOption);
			AddGroupCommand = new DelegateCommand(AddGroup);
			DeleteOptionCommand = new DelegateCommand<MacroOptionViewModel>(option => MacroOptions.Remove(option));

			var values = Database.GetMultiFunctions()
				.Select(function => new MacroMultiFunctionViewModel(function.Function, function.Description))
				.Where(function => ValidCommandForOptions(function.Name) || function.Value == DbMacroMultiFunctionActionEnum.None)
				.ToList();

			// If the source's action is filtered out for these options, no entry matches and the
			// selection starts null.
			MultiFunctionAction = new SingleSelectionViewModel<MacroMultiFunctionViewModel>(values.FirstOrDefault(function => function.Value == clone.MultiFunctionAction.Value.Value), values, RaisePropertyChanged);

			MacroOptions.AttachCollectionChanged();
			MacroOptions.CollectionChanged += OnMacroOptionsChanged;
			MacroOptions.ItemPropertyChanged += OnMacroOptionPropertyChanged;
		}

		public MacroOptionCollection MacroOptions { get; } = new MacroOptionCollection();

		private MacroViewModel(MacroDatabase database, IDialogService dialogService, string name, bool isNew)
		{
			IsNew = isNew;
			Database = database;
			DialogService = dialogService;
			Name = new RequiredTextViewModel(name, OnChange);
		}

		private MacroDatabase Database { get; }

		private IDialogService DialogService { get; }

		public int Id { get; private set; }

		public RequiredTextViewModel Name { get; }

		public TextViewModel MacroGroup { get; }

		public BoolViewModel RequireConfirmation { get; }

		public SingleSelectionViewModel<MacroMultiFunctionViewModel> MultiFunctionAction { get; }

		public ICommand AddOptionCommand { get; }

		public ICommand DeleteOptionCommand { get; }

		public ICommand AddGroupCommand { get; }

		private bool OptionsChanged => MacroOptions.IsDirty || MacroOptions.Any(option => option.IsDirty);

		public bool IsNotMultiFunction => MultiFunctionAction.Value.Value == DbMacroMultiFunctionActionEnum.None;

		/// <summary>
		/// True when no multi-function action is chosen, or when there are no options that could
		/// conflict with one.
		/// </summary>
		public bool CanConfigureMultiFunction => MultiFunctionAction.Value.Value == DbMacroMultiFunctionActionEnum.None || MacroOptions.IsEmpty;

		public MacroViewModel Clone(string name)
		{
			return new MacroViewModel(this, name);
		}

		public bool HasInvalidAction => MultiFunctionAction.Value.Value == DbMacroMultiFunctionActionEnum.None && MacroOptions.Any(option => option.IsInvalid) || MacroOptions.Any(option => option.IsInvalid);

		internal void RaisePropertyChanged()
		{
			OnPropertyChanged(new PropertyChangedEventArgs(nameof(HasInvalidAction)));
			OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsNotMultiFunction)));
			OnPropertyChanged(new PropertyChangedEventArgs(nameof(CanConfigureMultiFunction)));
		}

		private void OnMacroOptionPropertyChanged(object sender, ItemPropertyChangedEventArgs e) => ValidateMultiFunction();

		private void OnMacroOptionsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			ValidateMultiFunction();
			RaisePropertyChanged();
		}

		/// <summary>
		/// With no options, every action is offered. With options but no action chosen, only None
		/// and the actions every option can execute remain. With an action already set and options
		/// present, the list is left as it is.
		/// </summary>
		private void ValidateMultiFunction()
		{
			if (MacroOptions.IsEmpty)
			{
				MultiFunctionAction.Values = Database.GetMultiFunctions()
					.Select(function => new MacroMultiFunctionViewModel(function.Function, function.Description))
					.ToList();
			}
			else if (CanConfigureMultiFunction)
			{
				MultiFunctionAction.Values = Database.GetMultiFunctions()
					.Select(function => new MacroMultiFunctionViewModel(function.Function, function.Description))
					.Where(function => ValidCommandForOptions(function.Name) || function.Value == DbMacroMultiFunctionActionEnum.None)
					.ToList();
			}
		}

		private void AddGroup()
		{
			var group = DialogService.OpenTextInputPrompt(
				"New Macro Group".Translate(10730),
				"Macro Group Name".Translate(10729));

			if (!string.IsNullOrEmpty(group))
			{
				// The duplicate check ignores case, so "Floor 1" is refused when "FLOOR 1" exists.
				// The new group becomes this macro's group only if none is set.
				if (!MacrosViewModel.MacroGroups.Select(macroGroup => macroGroup.ToUpperInvariant()).Contains(group.ToUpperInvariant()))
				{
					MacrosViewModel.MacroGroups.Add(group);

					if (string.IsNullOrWhiteSpace(MacroGroup.Value))
					{
						MacroGroup.Value = MacrosViewModel.MacroGroups.FirstOrDefault(macroGroup => macroGroup == group);
					}
				}
			}
		}

		private void AddOption()
		{
			var macroOption = new MacroOptionViewModel(Database, this);

			if (DialogService.ShowMacroOptionProperties(macroOption))
			{
				MacroOptions.Add(macroOption);
			}
		}

		public override string ValidationError => GetValidationError();

		/// <summary>
		/// A new macro always counts as dirty, so Save writes it the first time it is valid.
		/// </summary>
		public override bool IsDirty => IsNew || Name.IsDirty || RequireConfirmation.IsDirty || MacroGroup.IsDirty || MultiFunctionAction.IsDirty || OptionsChanged;

		public void Save()
		{
			if (IsValid && IsDirty)
			{
				Name.Commit();
				RequireConfirmation.Commit();
				MacroGroup.Commit();
				MultiFunctionAction.Commit();

				if (IsNew)
				{
					Id = Database.Add(Name.Value, RequireConfirmation.Value, (int)MultiFunctionAction.Value.Value, MacroGroup.Value);
					IsNew = false;
				}
				else
				{
					Database.Update(Id, Name.Value, RequireConfirmation.Value, (int)MultiFunctionAction.Value.Value, MacroGroup.Value);
				}

				if (OptionsChanged)
				{
					// Options are rewritten wholesale: every stored row for this Id is deleted and
					// each current option is re-added. Action 0 is stored whenever a
					// multi-function action is set.
					Database.DeleteMacroOptions(Id);

					MacroOptions.ForEach(mo => Database.AddMacroOption(Id, mo.Network.Value.NetworkNum, mo.Node.Value.NodeAddress, mo.Device.Value.PointAddress, MultiFunctionAction.Value.Value != DbMacroMultiFunctionActionEnum.None ? 0 : mo.Action.Value.Value));
				}

				OnChange();
			}
		}

		private bool ValidCommandForOptions(string commandName)
		{
			// All returns true for an empty list, so with no options every command counts as
			// valid.
			return MacroOptions.All(option => option.CanExecuteCommand(commandName, option.Device.Value.DeviceTypeId));
		}

		private string GetValidationError()
		{
			// An option's error takes precedence over an empty name, and only the first invalid
			// option's error is reported.
			if (MacroOptions.Any(option => !option.IsValid))
			{
				return MacroOptions.First(option => !option.IsValid).ValidationError;
			}
			if (!Name.IsValid)
			{
				return "%1 cannot be empty".Translate(5912, "Name".Translate(2679));
			}
			else
			{
				return null;
			}
		}
	}
}
