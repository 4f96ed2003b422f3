using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Honeywell.Ldc.Ui;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Edits a screen of the tree: its name, background and named properties. A null screen adds a
    /// new screen under parentId; Id 0 means it is not stored yet.
    /// </summary>
    internal sealed class ScreenViewModel : BindableBase
    {
        private bool _addAnother;

        public ScreenViewModel(DbScreen? screen, IDataStore dataStore, IDialogService dialogService, SystemFileLocator fileLocator, KeyEnumBrand brand, int parentId, int buildingId, string parentName, bool isAddingMultiple = false)
        {
            Database = new ScreenDatabase(dataStore.MatrixDb);
            DialogService = dialogService;
            Id = screen?.ScreenKey ?? 0;
            ParentId = parentId;
            BuildingId = buildingId;
            ParentName = parentName;
            IsAddingMultiple = isAddingMultiple;

            Name = new RequiredTextViewModel(screen?.Description);
            var backgrounds = fileLocator.GetDestination(dir => dir.Backgrounds);
            Background = new FileViewModel(backgrounds.GetFilePath(screen?.BackgroundImage), backgrounds, dialogService.FileDialog, valueChanged: () => ShowBackground?.Invoke(Background.Value));

            Properties.AddRange(Database.GetScreenProperties(Id).Select(p => new ScreenPropertyViewModel(p)));
            AddPropertyCommand = new DelegateCommand(AddProperty);
            DeletePropertyCommand = new DelegateCommand<ScreenPropertyViewModel>(p => Properties.Remove(p));
        }

        private ScreenDatabase Database { get; }

        private IDialogService DialogService { get; }

        /// <summary>
        /// Shows a background on the window's floor plan, once the window has handed it over.
        /// </summary>
        private Action<string> ShowBackground { get; set; }

        public int Id { get; private set; }

        private int ParentId { get; }

        private int BuildingId { get; }

        public string ParentName { get; }

        /// <summary>
        /// Whether the editor offers to add another screen after this one.
        /// </summary>
        public bool IsAddingMultiple { get; }

        public bool AddAnother
        {
            get { return _addAnother; }
            set { SetProperty(ref _addAnother, value); }
        }

        public RequiredTextViewModel Name { get; }

        public FileViewModel Background { get; }

        public ObservableCollection<ScreenPropertyViewModel> Properties { get; } = new ObservableCollection<ScreenPropertyViewModel>();

        public ICommand AddPropertyCommand { get; }

        public ICommand DeletePropertyCommand { get; }

        /// <summary>
        /// NotSaved until Save succeeds.
        /// </summary>
        public ScreenPropertiesEditorResult Result { get; private set; } = ScreenPropertiesEditorResult.NotSaved;

        public void SetFloorplan(DrawControlWpf floorplan)
        {
            ShowBackground = path =>
            {
                floorplan.ClearBackground();
                if (!string.IsNullOrEmpty(path))
                {
                    floorplan.CreateBackground(path);
                }
            };
            ShowBackground(Background.Value);
        }

        /// <summary>
        /// Writes the screen, removes the properties deleted in the editor and writes the others.
        /// </summary>
        public bool Save()
        {
            if (!Validate())
            {
                return false;
            }

            var storedProperties = Database.GetScreenProperties(Id).Select(p => p.ScreenPropertyKey).ToList();
            Id = Database.Write(Id, ParentId, BuildingId, Name.Value.Trim(), Background.FileName ?? string.Empty);
            storedProperties.Except(Properties.Select(p => p.Id)).ToList().ForEach(Database.DeleteScreenProperty);
            Properties.ForEach(p => Database.UpdateScreenProperty(p.Id, Id, p.Name, p.Value));

            Result = new ScreenPropertiesEditorResult(Id, Name.Value.Trim(), Background.FileName, ExtractBackgroundPoints(), IsAddingMultiple && AddAnother);
            return true;
        }

        /// <summary>
        /// The texts of a background set in this editor that read as device addresses, extracted
        /// through the drawing library; none when the background is unchanged or removed.
        /// </summary>
        private List<ExtractMatch> ExtractBackgroundPoints()
        {
            var matches = new List<ExtractMatch>();

            if (Background.IsDirty && !string.IsNullOrEmpty(Background.Value))
            {
                var criteria = BackgroundPoint.Expressions.Select(e => new ExtractCriteria { Id = (int)e.Key, RegEx = e.Value }).ToList();

                using (var draw = new Honeywell.Ldc.Ui.Draw())
                {
                    draw.Extract(matches, Background.Value, criteria);
                }

                criteria.ForEach(c => c.Dispose());
            }

            return matches;
        }

        private void AddProperty()
        {
            // As for labels, a blank row is added only when the last row is complete.
            if (Properties.Count == 0 || Properties[Properties.Count - 1].IsValid)
            {
                Properties.Add(new ScreenPropertyViewModel());
            }
        }

        private bool Validate()
        {
            if (!Name.IsValid)
            {
                DialogService.OpenMessage("%1 cannot be empty".Translate(5912, "Name".Translate(2679)));
                return false;
            }

            if (Properties.Where(p => p.IsValid).GroupBy(p => p.Name.Trim()).Count() != Properties.Count(p => p.IsValid))
            {
                DialogService.OpenMessage("No Duplicates Allowed".Translate());
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// A named text of a screen.
    /// </summary>
    internal sealed class ScreenPropertyViewModel : NamedTextViewModel
    {
        public ScreenPropertyViewModel()
            : base(0, null, null)
        {
        }

        public ScreenPropertyViewModel(DbScreenProperty property)
            : base(property.ScreenPropertyKey, property.PropertyName, property.PropertyValue)
        {
        }
    }

    /// <summary>
    /// What the screen editor stored; NotSaved when it was cancelled.
    /// </summary>
    internal sealed class ScreenPropertiesEditorResult
    {
        public static ScreenPropertiesEditorResult NotSaved { get; } = new ScreenPropertiesEditorResult();

        private ScreenPropertiesEditorResult()
        {
        }

        public ScreenPropertiesEditorResult(int id, string name, string backgroundImage, IEnumerable<ExtractMatch> extractMatches, bool isAddingMultiple)
        {
            IsSaved = true;
            Id = id;
            Name = name;
            BackgroundImage = backgroundImage;
            ExtractMatches = extractMatches;
            IsAddingMultiple = isAddingMultiple;
        }

        public bool IsSaved { get; }

        public int Id { get; }

        public string Name { get; }

        public string BackgroundImage { get; }

        /// <summary>
        /// The points found on the background, for the editor to offer for import.
        /// </summary>
        public IEnumerable<ExtractMatch> ExtractMatches { get; }

        /// <summary>
        /// The user asked to add another screen after this one.
        /// </summary>
        public bool IsAddingMultiple { get; }
    }
}
