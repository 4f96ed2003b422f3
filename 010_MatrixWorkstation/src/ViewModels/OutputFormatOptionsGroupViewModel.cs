using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using JetBrains.Annotations;

namespace Matrix.Workstation.ViewModels
{
    /// <summary>
    ///     Viewmodel for Output Format options group
    /// </summary>
    internal sealed class OutputFormatOptionsGroupViewModel : OptionsGroupViewModel
    {
        /// <summary>
        ///     The output format highlighted in the UI.
        /// </summary>
        private OutputFormatViewModel _currentOutputFormat;

        /// <summary>
        ///     Output formats loaded in the UI.
        /// </summary>
        public ObservableCollection<OutputFormatViewModel> OutputFormats { get; } = new ObservableCollection<OutputFormatViewModel>();

        /// <summary>
        ///     Fields that can be selected to view in the output format.
        /// </summary>
        public ObservableCollection<OutputFormatFieldViewModel> AvailableFields { get; } =
            new ObservableCollection<OutputFormatFieldViewModel>();

        /// <summary>
        ///     Constructs a new <see cref="OutputFormatOptionsGroupViewModel" /> instance.
        /// </summary>
        /// <param name="dialogService">Used to allow user interaction.</param>
        /// <param name="matrixDataCache">Used to retrieve matrix application data.</param>
        /// <param name="workstationData">Used to read and write data to the database.</param>
        public OutputFormatOptionsGroupViewModel(IDialogService dialogService, [NotNull] IMatrixDataCache matrixDataCache,
            [NotNull] WorkstationData workstationData) : base(dialogService)
        {
            WorkstationData = workstationData;
            MatrixDataCache = matrixDataCache;

            AddCommand = new DelegateCommand(Add);
            AddAllFieldsCommand = new DelegateCommand(AddAllFields, () => CurrentOutputFormat != null);
            AddFieldsCommand = new DelegateCommand<IEnumerable>(AddFields, c => CurrentOutputFormat != null);
            RemoveAllFieldsCommand = new DelegateCommand(RemoveAllFields, () => CurrentOutputFormat != null);
            RemoveFieldsCommand = new DelegateCommand<IEnumerable>(RemoveFields, c => CurrentOutputFormat != null);
            RemoveCommand = new DelegateCommand(Remove, () => CurrentOutputFormat != null);
            OutputFormatFieldMovedCommand = new DelegateCommand(() => { HasChanges = true; });
        }

        /// <summary>
        ///     Used to read and write data to the database.
        /// </summary>
        [NotNull]
        private WorkstationData WorkstationData { get; }

        /// <summary>
        ///     Used to retrieve matrix application data.
        /// </summary>
        [NotNull]
        private IMatrixDataCache MatrixDataCache { get; }

        /// <summary>
        ///     Opens a dialog for the user to input new output format name.
        /// </summary>
        [NotNull]
        public DelegateCommand AddCommand { get; }

        /// <summary>
        ///     Removes <see cref="OutputFormatViewModel" />.
        /// </summary>
        [NotNull]
        public DelegateCommand RemoveCommand { get; }

        /// <summary>
        ///     Adds all <see cref="OutputFormatFieldViewModel" /> instances to the selected output format.
        /// </summary>
        public DelegateCommand AddAllFieldsCommand { get; }

        /// <summary>
        ///     Adds the selected <see cref="OutputFormatFieldViewModel" /> to the selected output format.
        /// </summary>
        public DelegateCommand<IEnumerable> AddFieldsCommand { get; }

        /// <summary>
        ///     Removes all <see cref="OutputFormatFieldViewModel" /> instances from the selected output format.
        /// </summary>
        [NotNull]
        public DelegateCommand RemoveAllFieldsCommand { get; }

        /// <summary>
        ///     Removes the selected <see cref="OutputFormatFieldViewModel" />.
        /// </summary>
        public DelegateCommand<IEnumerable> RemoveFieldsCommand { get; }

        /// <summary>
        ///     Represets the command to invoked when an item is drag and drop on list box.
        /// </summary>
        [NotNull]
        public DelegateCommand OutputFormatFieldMovedCommand { get; }

        /// <summary>
        ///     Gets or sets the <see cref="OutputFormatViewModel" /> to display fields for.
        /// </summary>
        public OutputFormatViewModel CurrentOutputFormat
        {
            get => _currentOutputFormat;

            set
            {
                // SetProperty returns false when the value is unchanged, so reselecting the same
                // format keeps the available list and command states as they are.
                if (!SetProperty(ref _currentOutputFormat, value))
                {
                    return;
                }

                // The available list is rebuilt from the full field catalogue each time, so a
                // field never shows both here and in the selected format's field list.
                AvailableFields.Clear();

                foreach (var field in WorkstationData.OutputFormatFieldNames)
                {
                    // With no format selected the null check yields true, so every catalogue field
                    // is listed as available.
                    if (CurrentOutputFormat?.Fields.All(f => f.Id != field.Id) ?? true)
                    {
                        AvailableFields.Add(new OutputFormatFieldViewModel(field.Id, field.Name.Translate(field.ResourceId)));
                    }
                }

                // The add and remove commands can run only while a format is selected, so the
                // buttons must be told to re-query after every selection change.
                RemoveCommand.RaiseCanExecuteChanged();
                AddAllFieldsCommand.RaiseCanExecuteChanged();
                AddFieldsCommand.RaiseCanExecuteChanged();
                RemoveAllFieldsCommand.RaiseCanExecuteChanged();
                RemoveFieldsCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        ///     The group header.
        /// </summary>
        public override string Header => "Output".Translate(1359);

        /// <summary>
        ///     The message to show when the user wants to save.
        /// </summary>
        protected override string SaveMessage => "Save changes to Output?".Translate(6757);

        /// <inheritdoc />
        protected override void LoadData()
        {
            // Both lists are cleared before reloading, so loading again discards unsaved edits
            // instead of appending duplicates.
            AvailableFields.Clear();
            OutputFormats.Clear();

            foreach (var outputFormat in WorkstationData.OutputFormats)
            {
                var outputFormatModel = new OutputFormatViewModel(outputFormat.Name);
                OutputFormats.Add(outputFormatModel);

                foreach (var field in outputFormat.Fields)
                {
                    var fieldName = WorkstationData.GetOutputFormatFieldName(field.FieldType);
                    // A stored field type that is not in the catalogue gets a null display name
                    // rather than stopping the load.
                    outputFormatModel.Fields.Add(new OutputFormatFieldViewModel(field.FieldType, fieldName?.Name.Translate(fieldName.ResourceId)));
                }
                // Status texts are added after the fields, one row per visible status class, with
                // any stored custom value filled in.
                LoadStatusClassText(outputFormat, outputFormatModel);
            }

            // Selecting the first format also rebuilds the available fields; with no formats
            // stored this is null and every field command is disabled.
            CurrentOutputFormat = OutputFormats.FirstOrDefault();
        }

        /// <inheritdoc />
        protected override bool SaveData()
        {
            // Names are checked before anything is deleted, because the save below replaces the
            // stored formats by name.
            if (OutputFormats.GroupBy(outputFormat => outputFormat.Name).Any(group => group.Count() > 1))
            {
                DialogService.OpenMessage("Each item should have a unique name.".Translate(10800), Header);

                return false;
            }


            foreach (var format in OutputFormats)
            {
                // Validation selects the failing format before showing the message, so the
                // operator lands on the format that needs fixing.
                if (!format.Fields.Any())
                {
                    CurrentOutputFormat = format;
                    DialogService.OpenMessage("No fields selected for output format".Translate(6048), "");

                    return false;
                }
                if (format.HasUserDefinedField)
                {
                    // User Defined needs at least one non-blank status text; texts holding only
                    // whitespace count as empty.
                    if (format.StatusClassText.All(t => string.IsNullOrWhiteSpace(t.Text)))
                    {
                        CurrentOutputFormat = format;
                        DialogService.OpenMessage(("User Defined selected for output format, but no user defined messages provided.  Enter at least one user defined message or remove User Defined as a format selection.").Translate(6049),
                            "");

                        return false;
                    }
                }
            }

            // Every stored format is deleted first and the in-memory list is then written in full,
            // so renames and removals need no separate tracking.
            WorkstationData.OutputFormats.ForEach(WorkstationData.DeleteOutputFormat);

            foreach (var outputFormat in OutputFormats)
            {
                var outputFormatTable = new OutputFormat { Name = outputFormat.Name };

                // Each field row carries the format name as well as the field id, which ties it to
                // the table written below.
                outputFormat.Fields.Select(field => new OutputFormatField(outputFormat.Name, field.Id)).ForEach(outputFormatTable.Fields.Add);
                // Custom texts are written only when the format has a User Defined field; texts
                // for other formats are dropped on save.
                if (outputFormat.HasUserDefinedField)
                {
                    // Blank texts are skipped, so a status class left empty has no custom value
                    // stored.
                    foreach (var statusClassText in outputFormat.StatusClassText.Where(t => !string.IsNullOrWhiteSpace(t.Text)))
                    {
                        // The dictionary key is the status class id; the visible status classes
                        // give one text each, so each class appears at most once.
                        outputFormatTable.CustomValues.Add(statusClassText.Id, new OutputFormatCustomValue(outputFormat.Name, statusClassText.Id, statusClassText.Text));
                    }
                }
                WorkstationData.Write(outputFormatTable);
            }

            return true;
        }

        /// <summary>
        ///     Add all status classes to a <see cref="OutputFormatViewModel" /> without a corresponding entry in an
        ///     <see cref="IOutputFormat" />.
        /// </summary>
        /// <param name="data">Used to find custom values for the corresponding status class</param>
        /// <param name="viewModel">The view model to add the text to.</param>
        private void LoadStatusClassText([CanBeNull] IOutputFormat data, [NotNull] OutputFormatViewModel viewModel)
        {
            // Status class id 0 is never offered for a custom text.
            foreach (var statusClass in MatrixDataCache.VisibleStatusClasses.Where(sc => sc.Id != 0))
            {
                // When more than one stored value matches a status class, the first one wins.
                OutputFormatCustomValue customValue = data?.CustomValues.FirstOrDefault(s => s.StatusClassKey == statusClass.Id);
                viewModel.StatusClassText.Add(new StatusClassTextViewModel(statusClass.Id, statusClass.Name, customValue?.Value, this));
            }
        }

        /// <summary>
        ///     Adds a new output format with a unique name.
        /// </summary>
        private void Add()
        {
            // Holds the last rejected name so the prompt reopens showing what the operator typed.
            var currentName = string.Empty;

            // The prompt repeats until a new unique name is entered or the dialog returns an empty
            // result; names are limited to 50 characters.
            while (true)
            {
                var newName = DialogService.OpenTextInputPrompt("Output Format".Translate(6037), "Enter A New Output Format".Translate(6036), string.Empty,
                    currentName, 50, false);

                if (string.IsNullOrEmpty(newName)) break;

                // Names are compared with an exact, case-sensitive string test.
                if (OutputFormats.All(of => of.Name != newName))
                {
                    var outputFormatViewModel = new OutputFormatViewModel(newName);
                    OutputFormats.Add(outputFormatViewModel);
                    // Selecting the new format here rebuilds the available fields, so every field
                    // starts out available.
                    CurrentOutputFormat = outputFormatViewModel;
                    LoadStatusClassText(null, outputFormatViewModel);

                    break;
                }
                DialogService.OpenMessage("Output format '%1' already exists.Please choose another name.".Translate(6038, newName),
                    "Output Format".Translate(6037));
                // A duplicate name brings back the prompt filled with that name instead of ending
                // the add.
                currentName = newName;
            }
        }

        /// <summary>
        ///     Removes selected <see cref="OutputFormatViewModel" /> from Output Format list.
        /// </summary>
        private void Remove()
        {
            // A format referenced by an email, a TAP pager or the event printer cannot be deleted;
            // the check uses stored data, not unsaved edits.
            if (WorkstationData.Emails.Any(e => e.OutputFormatName == CurrentOutputFormat.Name) ||
                WorkstationData.TapPagers.Any(tp => tp.OutputFormatName == CurrentOutputFormat.Name) ||
                WorkstationData.EventPrinter?.OutputFormatName == CurrentOutputFormat.Name)
            {
                DialogService.OpenMessage("Output format %1 is in use. Can not delete.".Translate(6058, CurrentOutputFormat.Name), "");

                return;
            }

            if (DialogService.OpenPrompt("Delete output format %1?".Translate(6056, CurrentOutputFormat.Name), "Output Format".Translate(6057)))
            {
                OutputFormats.Remove(CurrentOutputFormat);
                // Selection moves to the first remaining format, or to null when none are left,
                // which disables the field commands.
                CurrentOutputFormat = OutputFormats.FirstOrDefault();
                HasChanges = true;
            }
        }

        /// <summary>
        ///     Removes all fields from the selected <see cref="OutputFormatViewModel" />.
        /// </summary>
        private void RemoveAllFields()
        {
            // Fields move back one at a time from the front, so they keep their order when
            // appended to the available list.
            while (CurrentOutputFormat.Fields.Count > 0)
            {
                AvailableFields.Add(CurrentOutputFormat.Fields[0]);
                CurrentOutputFormat.Fields.RemoveAt(0);
                HasChanges = true;
            }
        }

        /// <summary>
        ///     Removes all fields in <paramref name="fields" /> from the <see cref="OutputFormatViewModel.Fields" /> collection
        ///     of the selected <see cref="OutputFormatViewModel" />.
        /// </summary>
        /// <param name="fields">Fields to remove from <see cref="OutputFormatViewModel" />.</param>
        private void RemoveFields([NotNull] IEnumerable fields)
        {
            // The selection is copied to a list first because removing items changes the
            // collection that is bound to the selection.
            foreach (var field in fields.Cast<OutputFormatFieldViewModel>().ToList())
            {
                CurrentOutputFormat.Fields.Remove(field);
                AvailableFields.Add(field);
            }

            HasChanges |= CurrentOutputFormat.Fields.Count > 0;
        }

        /// <summary>
        ///     Adds all fields in <paramref name="fields" /> from the <see cref="OutputFormatViewModel.Fields" /> collection
        ///     of the selected <see cref="OutputFormatViewModel" />.
        /// </summary>
        /// <param name="fields">Fields to add to the selected <see cref="OutputFormatViewModel" />.</param>
        private void AddFields(IEnumerable fields)
        {
            // The selected items are copied first, since moving them out of the available list
            // changes the selection being enumerated.
            foreach (var field in fields.Cast<OutputFormatFieldViewModel>().ToList())
            {
                AvailableFields.Remove(field);
                CurrentOutputFormat.Fields.Add(field);
                HasChanges = true;
            }
        }

        /// <summary>
        ///     Adds all fields in the <see cref="AvailableFields" /> collection to the
        ///     selected <see cref="OutputFormatViewModel" />.
        /// </summary>
        private void AddAllFields()
        {
            // Fields are appended in the order the available list shows them.
            while (AvailableFields.Count > 0)
            {
                CurrentOutputFormat.Fields.Add(AvailableFields[0]);
                AvailableFields.RemoveAt(0);
                HasChanges = true;
            }
        }
    }
}
