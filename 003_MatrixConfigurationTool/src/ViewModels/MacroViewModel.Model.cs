using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
	internal sealed partial class MacroViewModel
	{
		/// <summary>
		/// Loads a stored macro with its options. With no model the macro is new: Id 0, no group, no
		/// confirmation and no multi-function action. The multi-function action is set before the
		/// options, since each option reads it to list its devices.
		/// </summary>
		public MacroViewModel(MacroDatabase database, IDialogService dialogService, DbMacro? model)
			: this(database, dialogService, model?.Description, model == null)
		{
			Id = model?.MacroKey ?? 0;
			MacroGroup = new TextViewModel(model?.MacroGroup);
			RequireConfirmation = new BoolViewModel(model?.RequireConfirmation ?? false);

			var values = Database.GetMultiFunctions()
				.Select(function => new MacroMultiFunctionViewModel(function.Function, function.Description))
				.ToList();
			MultiFunctionAction = new SingleSelectionViewModel<MacroMultiFunctionViewModel>(values.FirstOrDefault(function => function.Value == (model?.MultiFunctionAction ?? DbMacroMultiFunctionActionEnum.None)), values, RaisePropertyChanged);

			Database.GetMacroOptions(Id).ForEach(option => MacroOptions.Add(new MacroOptionViewModel(Database, this, option)));

			AddOptionCommand = new DelegateCommand(AddOption);
			AddGroupCommand = new DelegateCommand(AddGroup);
			DeleteOptionCommand = new DelegateCommand<MacroOptionViewModel>(option => MacroOptions.Remove(option));

			// As in the copy constructor, loading the options does not mark the collection dirty.
			ValidateMultiFunction();
			MacroOptions.AttachCollectionChanged();
			MacroOptions.CollectionChanged += OnMacroOptionsChanged;
			MacroOptions.ItemPropertyChanged += OnMacroOptionPropertyChanged;
		}
	}
}
