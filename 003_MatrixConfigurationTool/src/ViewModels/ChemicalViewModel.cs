/*
 * Holds one chemical record for editing, with each field in its own small view model. Each field
 * is seeded from the optional DbChemical, or from defaults when it is null, and each gets OnChange
 * as its change callback. IsDirty ORs IsNew with every field's dirty flag, and validation checks
 * only the name. Save commits every field, then either inserts a row and keeps the returned key as
 * Id, or updates the row with that Id.
 */
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.ConfigurationTool.ViewModels
{
	internal sealed class ChemicalViewModel : ValidationBindableBase
	{
		/// <summary>
		/// With a null model the chemical is new: Id 0, every flag false, health NoDanger,
		/// flammability DoesNotBurn, reactivity NormallyStable, and IsNew true.
		/// </summary>
		public ChemicalViewModel(ChemicalDatabase database, FileViewModelFactory dataSheetFileFactory, DbChemical? model = null)
		{
			Database = database;
            // Id 0 marks a chemical that has no stored row yet; Save replaces it with the key
            // returned by Database.Add.
            Id = model?.ChemicalKey ?? 0;

            Name = new RequiredTextViewModel(model?.Name, OnChange);
			AvoidWater = new BoolViewModel(model?.AvoidWater ?? false, OnChange);
			IsOxidizer = new BoolViewModel(model?.IsOxidizer ?? false, OnChange);
			IsAsphyxiant = new BoolViewModel(model?.IsSimpleAsphyxiant ?? false, OnChange);
			IsCorrosive = new BoolViewModel(model?.IsCorrosive ?? false, OnChange);
			IsPoisonous = new BoolViewModel(model?.IsPoisonous ?? false, OnChange);
			IsCryogenic = new BoolViewModel(model?.IsCryogenic ?? false, OnChange);
			IsAcid = new BoolViewModel(model?.IsAcid ?? false, OnChange);
			IsAlkaline = new BoolViewModel(model?.IsAlkaline ?? false, OnChange);
            IsCombustionToxic = new BoolViewModel(model?.IsCombustionToxic ?? false, OnChange);
            IsRadioactive = new BoolViewModel(model?.IsRadioactive ?? false, OnChange);

			CustomHazard = new TextViewModel(model?.CustomSpecialHazard, OnChange);
			// The null-conditional result is cast to a nullable enum so that ?? can supply the
			// default when there is no model.
			HealthHazard = new EnumViewModel<DbChemicalHealthHazardEnum>((DbChemicalHealthHazardEnum?)model?.HealthHazard ?? DbChemicalHealthHazardEnum.NoDanger, OnChange);
			Flammability = new EnumViewModel<DbChemicalFlammabilityEnum>((DbChemicalFlammabilityEnum?)model?.Flammability ?? DbChemicalFlammabilityEnum.DoesNotBurn, OnChange);
			Reactivity = new EnumViewModel<DbChemicalReactivityEnum>((DbChemicalReactivityEnum?)model?.Reactivity ?? DbChemicalReactivityEnum.NormallyStable, OnChange);

			DataSheetFile = dataSheetFileFactory.Create(model?.File, OnChange);

			// A new chemical stays dirty through IsNew even if no field is edited, so Save still
			// inserts it.
			IsNew = model == null;
		}

		/// <summary>
		/// Chains with no model, so the chemical is new, and then swaps in the supplied name.
		/// </summary>
		public ChemicalViewModel(ChemicalDatabase database, FileViewModelFactory dataSheetFileFactory, string name) : this(database, dataSheetFileFactory)
		{
			// Replaces the name from the chained constructor with one of the given name.
			Name = new RequiredTextViewModel(name, OnChange);
		}

		private ChemicalDatabase Database { get; }

        public int Id { get; private set; }

        public RequiredTextViewModel Name { get; }

		public BoolViewModel AvoidWater { get; }

		public BoolViewModel IsOxidizer { get; }

		public BoolViewModel IsAsphyxiant { get; }

		public BoolViewModel IsCorrosive { get; }

		public BoolViewModel IsPoisonous { get; }

		public BoolViewModel IsCryogenic { get; }

		public BoolViewModel IsRadioactive { get; }

		public BoolViewModel IsAcid { get; }

		public BoolViewModel IsAlkaline { get; }

        public BoolViewModel IsCombustionToxic { get; }

        public TextViewModel CustomHazard { get; }

		public EnumViewModel<DbChemicalHealthHazardEnum> HealthHazard { get; }

		public EnumViewModel<DbChemicalFlammabilityEnum> Flammability { get; }

		public EnumViewModel<DbChemicalReactivityEnum> Reactivity { get; }

		public FileViewModel DataSheetFile { get; }

		/// <summary>
		/// Only the empty-name rule lives here; ChemicalsViewModel.GetValidationError adds the
		/// duplicate-name check on top.
		/// </summary>
		public override string ValidationError
		{
			get
			{
				if (!Name.IsValid)
				{
					return "Chemical Name cannot be empty".Translate();
				}

				return null;
			}
		}

		public override bool IsDirty => IsNew || Name.IsDirty || AvoidWater.IsDirty || IsOxidizer.IsDirty ||
			IsAsphyxiant.IsDirty || IsCorrosive.IsDirty || IsPoisonous.IsDirty || IsCryogenic.IsDirty ||
			IsRadioactive.IsDirty || IsAcid.IsDirty || IsAlkaline.IsDirty || IsCombustionToxic.IsDirty ||
			CustomHazard.IsDirty || HealthHazard.IsDirty || Flammability.IsDirty || Reactivity.IsDirty || DataSheetFile.IsDirty;

		public void Save()
        {
			// Invalid chemicals are not written, and neither are unchanged existing ones, so
			// saving a whole list only touches rows that need it.
			if (!IsValid || !IsDirty)
            {
				return;
            }

            Name.Commit();
			AvoidWater.Commit();
			IsOxidizer.Commit();
			IsAsphyxiant.Commit();
			IsCorrosive.Commit();
			IsPoisonous.Commit();
			IsCryogenic.Commit();
			IsRadioactive.Commit();
			IsAcid.Commit();
			IsAlkaline.Commit();
            IsCombustionToxic.Commit();

            CustomHazard.Commit();
			HealthHazard.Commit();
			Flammability.Commit();
			Reactivity.Commit();
			DataSheetFile.Commit();

			if (IsNew)
			{
				// The returned key becomes Id. Later saves then take the Update branch, and
				// ChemicalsViewModel.UpdateDatabase can match this item against stored keys
				// instead of deleting the row.
				Id = Database.Add(Name.Value, (int) HealthHazard.Value, (int) Flammability.Value, (int) Reactivity.Value, DataSheetFile.FileName, CustomHazard.Value, AvoidWater.Value, IsOxidizer.Value, IsAsphyxiant.Value, IsCorrosive.Value, IsPoisonous.Value, IsCryogenic.Value, IsRadioactive.Value, IsAcid.Value, IsAlkaline.Value, IsCombustionToxic.Value);
				// Cleared so the next Save updates this row rather than inserting a second one.
				IsNew = false;
			}
			else
			{
				// Same argument order as Add, except for the leading key; the three enums are
				// passed as their integer values.
				Database.Update(Id, Name.Value, (int) HealthHazard.Value, (int) Flammability.Value, (int) Reactivity.Value, DataSheetFile.FileName, CustomHazard.Value, AvoidWater.Value, IsOxidizer.Value, IsAsphyxiant.Value, IsCorrosive.Value, IsPoisonous.Value, IsCryogenic.Value, IsRadioactive.Value, IsAcid.Value, IsAlkaline.Value, IsCombustionToxic.Value);
			}
			// Calls the same callback that every field view model was given, once more after the
			// write.
			OnChange();
		}
	}
}
