/*
 * Manages the editable list of chemicals. Load creates a ChemicalDatabase and fills the selector
 * list with one ChemicalViewModel per stored chemical. Add and Delete change only the in-memory
 * list. Save validates the current chemical, deletes database rows whose keys are no longer in the
 * list, and then saves each item. A change of the current item is cancelled while that item fails
 * validation. Load must run before Add or Save, because Database is only set there. Unload
 * detaches the handlers and empties the list.
 */
using Matrix.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
	internal sealed class ChemicalsViewModel : BindableBase
	{
		public ChemicalsViewModel(IDialogService dialogService, IDataStore dataStore, SystemFileLocator fileLocator)
		{
			DialogService = dialogService;
			DataStore = dataStore;
			// Data sheets are picked with a PDF filter and stored in the Documents directory that
			// the file locator resolves.
			DataSheetFileFactory = new FileViewModelFactory(
				new FileDestination(fileLocator, dir => dir.Documents), dialogService.FileDialog, "PDF (*.pdf) |*.pdf");
			LoadCommand = new DelegateCommand(Load);
			UnloadCommand = new DelegateCommand(Unload);
			AddCommand = new DelegateCommand(Add);
			// Delete is enabled only while a chemical is current; OnChemicalsCurrentChanged
			// re-raises CanExecuteChanged so the button follows the selection.
			DeleteCommand = new DelegateCommand(Delete, () => Chemicals.Current != null);
			SaveCommand = new DelegateCancelCommand(Save);
		}

		/// <summary>
		/// The comparer orders chemicals by name, ignoring case.
		/// </summary>
		public SelectorListViewModel<ChemicalViewModel> Chemicals { get; } = new SelectorListViewModel<ChemicalViewModel>(new ChemicalViewModelComparer());

		private IDataStore DataStore { get; }
		private IPromptDialog DialogService { get; }
		private ChemicalDatabase Database { get; set; }
		private FileViewModelFactory DataSheetFileFactory { get; }

		public ICommand LoadCommand { get; }
		public ICommand UnloadCommand { get; }
		public ICommand AddCommand { get; }
		public DelegateCommand DeleteCommand { get; }
		public ICancelCommand SaveCommand { get; }

		private void Load()
		{
			Database = new ChemicalDatabase(DataStore.MatrixDb);
			// CurrentChanged is attached before the list is filled, but CurrentChanging only
			// after, so a current item set while filling is never validated or cancelled.
			Chemicals.CurrentChanged += OnChemicalsCurrentChanged;
			Chemicals.Initialize(Database.GetChemicals().Select(chemical => new ChemicalViewModel(Database, DataSheetFileFactory, chemical)));
			Chemicals.CurrentChanging += OnChemicalsCurrentChanging;
		}

		private void Unload()
		{
			Chemicals.CurrentChanging -= OnChemicalsCurrentChanging;
			Chemicals.CurrentChanged -= OnChemicalsCurrentChanged;
			Chemicals.Clear();
		}

		/// <summary>
		/// These are fixed choice lists for the three enum editors; each item view model prefixes
		/// its label with the enum's integer value.
		/// </summary>
		public static IEnumerable<ReactivityViewModel> Reactivities { get; } = new List<ReactivityViewModel>(5)
		{
			new ReactivityViewModel(DbChemicalReactivityEnum.NormallyStable, "Normally stable".Translate()),
			new ReactivityViewModel(DbChemicalReactivityEnum.UnstableWithHeatPressure, "Unstable with heat/pressure".Translate()),
			new ReactivityViewModel(DbChemicalReactivityEnum.PossibleViolentReaction, "Possible Violent Reaction".Translate()),
			new ReactivityViewModel(DbChemicalReactivityEnum.DetonatesWithShockOrHeat, "Detonates with shock or heat".Translate()),
			new ReactivityViewModel(DbChemicalReactivityEnum.MayDetonate, "May detonate".Translate())
		};
		public static IEnumerable<HealthHazardViewModel> HealthHazards { get; } = new List<HealthHazardViewModel>(5)
		{
			new HealthHazardViewModel(DbChemicalHealthHazardEnum.NoDanger, "No danger".Translate()),
			new HealthHazardViewModel(DbChemicalHealthHazardEnum.Irritation, "Irritation".Translate()),
			new HealthHazardViewModel(DbChemicalHealthHazardEnum.MayCauseInjury, "May cause injury".Translate()),
			new HealthHazardViewModel(DbChemicalHealthHazardEnum.SeriousInjuryPossible, "Serious injury possible".Translate()),
			new HealthHazardViewModel(DbChemicalHealthHazardEnum.Deadly, "Deadly".Translate())
		};
		public static IEnumerable<FlammabilityViewModel> Flammabilities { get; } = new List<FlammabilityViewModel>(5)
		{
			new FlammabilityViewModel(DbChemicalFlammabilityEnum.DoesNotBurn, "Does not burn".Translate()),
			new FlammabilityViewModel(DbChemicalFlammabilityEnum.IgnitesAtPreheating, "Ignites at preheating".Translate()),
			new FlammabilityViewModel(DbChemicalFlammabilityEnum.IgnitesAtModerateHeat, "Ignites at moderate heat".Translate()),
			new FlammabilityViewModel(DbChemicalFlammabilityEnum.IgnitesAtNormalTemperatures, "Ignites at normal temps".Translate()),
			new FlammabilityViewModel(DbChemicalFlammabilityEnum.ExtremelyFlammable, "Extremely flammable".Translate()),
		};

		private void Add()
		{
			// A new chemical cannot be added while the current one is invalid; the error is shown
			// instead.
			if (!ValidateCurrent())
			{
				return;
			}

			// The generated name is unique among the listed names, so the new item passes the
			// duplicate check at once.
			var uniqueName = Chemicals.Select(s => s.Name.Value).GetUniqueName(255);
			var chemical = new ChemicalViewModel(Database, DataSheetFileFactory, uniqueName);
			Chemicals.Add(chemical);
			Chemicals.Current = chemical;
		}

		private void Delete()
		{
			// This removes the chemical from the list only; UpdateDatabase deletes its row at the
			// next Save because its key is then missing.
			if (DialogService.YesNo("Are you sure you want to delete %1?".Translate(Chemicals.Current.Name.Value)))
			{
				Chemicals.Remove(Chemicals.Current);
			}
		}

		private bool ValidateCurrent()
		{
			// Only the current chemical is checked. A null current item yields no error.
			var validationError = GetValidationError(Chemicals.Current);
			if (validationError != null)
			{
				DialogService.OpenMessage(validationError);
			}

			return validationError == null;
		}

		private bool Save(bool parameter)
		{
			var result = ValidateCurrent();
			if (result)
			{
				UpdateDatabase();
			}

			return result;
		}

		private void UpdateDatabase()
		{
			// Example: the database holds keys 1, 2 and 3, and the list holds 1, 3 and a new item
			// with Id 0. Key 2 is deleted, 1 and 3 are written if dirty, and the new item is
			// inserted.
			var chemicalIds = Chemicals.Select(c => c.Id).ToHashSet();

			Database.GetChemicals()
				.Where(chemical => !chemicalIds.Contains(chemical.ChemicalKey))
				.Select(chemical => chemical.ChemicalKey)
				.ToList()
				.ForEach(Database.Delete);

			Chemicals.ForEach(chemical => chemical.Save());
		}

		private string GetValidationError(ChemicalViewModel chemical)
		{
			if (chemical != null)
			{
				var validationError = chemical.ValidationError;
				if (validationError != null)
				{
					return validationError;
				}

				// This == comparison is case-sensitive, unlike the list's ordering, so names that
				// differ only in case both pass.
				if (Chemicals.Where(c => c != chemical).Any(c => c.Name.Value == chemical.Name.Value))
				{
					return "A chemical with this name already exists".Translate();
				}
			}

			return null;
		}

		private void OnChemicalsCurrentChanging(object sender, CancelEventArgs e)
		{
			// Cancelling keeps the invalid chemical selected after its message is shown.
			e.Cancel = !ValidateCurrent();
		}

		private void OnChemicalsCurrentChanged(object sender, EventArgs e)
		{
			DeleteCommand.RaiseCanExecuteChanged();
		}

		private sealed class ChemicalViewModelComparer : IComparer<ChemicalViewModel>, IComparer
		{
			public int Compare(ChemicalViewModel x, ChemicalViewModel y)
			{
				// Names are compared with ordinal rules, ignoring case; a null item gives a null
				// name, which string.Compare sorts first.
				return string.Compare(x?.Name.Value, y?.Name.Value, StringComparison.OrdinalIgnoreCase);
			}

			public int Compare(object x, object y)
			{
				// Casting a non-chemical object here throws InvalidCastException.
				return Compare((ChemicalViewModel) x, (ChemicalViewModel) y);
			}
		}
	}
}
