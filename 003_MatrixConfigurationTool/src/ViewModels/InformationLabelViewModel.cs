/*
 * Edits one information label record: the constructor loads its caption, icon and four linked
 * files, chemical, screen assignments, properties and linked screen into bindable child view
 * models, and Save writes them back. The commands change only the in-memory collections while the
 * view is open. Save checks the input first, then writes the icon row and its file links, then
 * deletes stored rows the view no longer holds, and last writes the current properties and linked
 * screen properties. The screen tree is built recursively from the first home screen, and both the
 * constructor's preselection and Save's comparison walk it.
 */
using Matrix.Common;

using Prism.Mvvm;


using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class InformationLabelViewModel : BindableBase
    {
        public InformationLabelViewModel(DbIcon? icon, int screenId, IMatrixDB matrixDb, IDialogService dialogService, SystemFileLocator fileLocator)
        {
            MatrixDb = matrixDb;

            Database = new IconDatabase(matrixDb);
            DialogService = dialogService;

            // Id 0 marks a new icon. Save relies on it to decide whether stored rows need
            // comparing, and replaces it with the key returned by Write.
            Id = icon?.IconKey ?? 0;
            // When icon is null, every dbIcon?. expression below yields null, so the file pickers
            // start without files and the collections start empty.
            var dbIcon = icon.HasValue ? Database.GetIcon(icon.Value.IconKey) : null;

            Caption = new TextViewModel(icon?.Caption);

            var iconDestination = fileLocator.GetDestination(s => s.Labels);
            // Only the icon gets a default file name, passed to GetIconFilePath alongside the
            // stored path.
            Icon = new FileViewModel(iconDestination.GetIconFilePath(icon?.IconPath, "Caution.png"), iconDestination, dialogService.FileDialog);

            var documentDestination = fileLocator.GetDestination(dir => dir.Documents);
            // Only the first link of each type is loaded; any further links of the same type are
            // not shown.
            Document = new FileViewModel(documentDestination.GetFilePath(dbIcon?.FileLinks.FirstOrNull(l => l.Type == DbIconLinkTypeEnum.DocumentLink)?.FileName), documentDestination, dialogService.FileDialog);

            var imageDestination = fileLocator.GetDestination(dir => dir.Images);
            Image = new FileViewModel(imageDestination.GetFilePath(dbIcon?.FileLinks.FirstOrNull(l => l.Type == DbIconLinkTypeEnum.ImageLink)?.FileName), imageDestination, dialogService.FileDialog);

            var soundDestination = fileLocator.GetDestination(dir => dir.Audio);
            Sound = new FileViewModel(soundDestination.GetFilePath(dbIcon?.FileLinks.FirstOrNull(l => l.Type == DbIconLinkTypeEnum.SoundLink)?.FileName), soundDestination, dialogService.FileDialog);

            var videoDestination = fileLocator.GetDestination(dir => dir.Videos);
            Video = new FileViewModel(videoDestination.GetFilePath(dbIcon?.FileLinks.FirstOrNull(l => l.Type == DbIconLinkTypeEnum.VideoLink)?.FileName), videoDestination, dialogService.FileDialog);

            var chemicals = Database.GetChemicals().Select(c => new InformationLabelChemicalViewModel(c)).OrderBy(c => c.Name).ToList();
            // The "None" entry is inserted after sorting so it stays first; its key 0 is what Save
            // writes when no chemical is chosen.
            chemicals.Insert(0, new InformationLabelChemicalViewModel(new DbChemical { ChemicalKey = 0, Name = "None".Translate() }));
            // If no entry matches the stored chemical key, FirstOrDefault gives null as the
            // initial selection.
            Chemical = new SingleSelectionViewModel<InformationLabelChemicalViewModel>(chemicals.FirstOrDefault(c => c.Value == icon?.ChemicalKey), chemicals);

            // Screens holds only the root; the rest of the tree hangs below it through each node's
            // Screens.
            Screens.Add(GetHomeScreen());

            var selectedScreens = dbIcon?.Screens.Select(s => s.ScreenKey).ToHashSet() ?? new HashSet<int>();
            // Marks the screenId argument's node plus every screen the stored icon is already
            // assigned to.
            foreach (var selectedScreen in Screens.First().Flatten(s => s.Screens).Where(s => s.Value == screenId || selectedScreens.Contains(s.Value)))
            {
                // Expands the ancestors so each selected node is visible; the Where drops the node
                // itself from the walk.
                selectedScreen.Flatten(s => s.Parent).Where(s => s != selectedScreen).ForEach(s => s.IsExpanded = true);
                selectedScreen.IsSelected = true;
                // Only the screenId node is flagged as required.
                selectedScreen.IsRequired = selectedScreen.Value == screenId;
            }

            // The root is expanded even when nothing below it is selected.
            Screens[0].IsExpanded = true;

            Properties.AddRange(dbIcon?.Properties.Select(p => new InformationLabelPropertyViewModel(p)) ?? Enumerable.Empty<InformationLabelPropertyViewModel>());

            LinkedScreen = dbIcon?.LinkedScreen is object ? new InformationLabelLinkedScreenViewModel(dbIcon.LinkedScreen.Value) : null;
            var selectedScreenProperties = dbIcon?.LinkedScreenProperties.Select(sp => sp.ScreenPropertyKey).ToHashSet() ?? new HashSet<int>();
            // A screen key of 0 is used when nothing is linked. Each property is marked linked
            // when its key was stored for this icon.
            LinkedScreenProperties.AddRange(Database.GetScreenProperties(LinkedScreen?.Value ?? 0).Select(sp => new InformationLabelScreenPropertyViewModel(sp, selectedScreenProperties.Contains(sp.ScreenPropertyKey))));

            // Only removes the row from the collection; the stored row is deleted later by Save's
            // comparison.
            DeletePropertyCommand = new DelegateCommand<InformationLabelPropertyViewModel>(p => Properties.Remove(p));
            AddPropertyCommand = new DelegateCommand(AddProperty);
            SetLinkedScreenCommand = new DelegateCommand(SetLinkedScreen);
            ClearLinkedScreenCommand = new DelegateCommand(ClearLinkedScreen);
        }

        private void AddProperty()
        {
            // A new blank row is added only when the list is empty or the last row is valid, so
            // empty rows cannot pile up.
            if (Properties.Count == 0 || Properties[Properties.Count - 1].IsValid)
            {
                Properties.Add(new InformationLabelPropertyViewModel());
            }
        }

        private IconDatabase Database { get; }
        private IDialogService DialogService { get; }
        private IMatrixDB MatrixDb { get; }

        private InformationLabelLinkedScreenViewModel _linkedScreen;

        public int Id { get; private set; }

        public TextViewModel Caption { get; }

        public FileViewModel Icon { get; }

        public FileViewModel Document { get; }

        public FileViewModel Image { get; }

        public FileViewModel Sound { get; }

        public FileViewModel Video { get; }

        public InformationLabelLinkedScreenViewModel LinkedScreen
        {
            get { return _linkedScreen; }
            private set { SetProperty(ref _linkedScreen, value); }
        }

        public SingleSelectionViewModel<InformationLabelChemicalViewModel> Chemical { get; }

        public ObservableCollection<InformationLabelScreenViewModel> Screens { get; } = new ObservableCollection<InformationLabelScreenViewModel>();

        public ObservableCollection<InformationLabelPropertyViewModel> Properties { get; } = new ObservableCollection<InformationLabelPropertyViewModel>();

        public ObservableCollection<InformationLabelScreenPropertyViewModel> LinkedScreenProperties { get; } = new ObservableCollection<InformationLabelScreenPropertyViewModel>();

        public ICommand SetLinkedScreenCommand { get; }

        public ICommand AddPropertyCommand { get; }

        public ICommand DeletePropertyCommand { get; }

        public ICommand ClearLinkedScreenCommand { get; }

        public bool Save()
        {
            if (!Validate())
            {
                return false;
            }

            // Read before Write so that it reflects the stored state the comparison below needs.
            var dbIcon = Id != 0 ? Database.GetIcon(Id) : null;

            // Write returns the key, so for a new icon Id changes from 0 to the new key used by
            // every call that follows.
            Id = Database.Write(Id, Icon.FileName, Caption.Value, 0, 0, 0, Chemical.Value?.Value ?? 0, 0, LinkedScreen?.Value ?? 0);
            Database.UpdateIconLink(Id, Document.FileName, DbIconLinkTypeEnum.DocumentLink);
            Database.UpdateIconLink(Id, Image.FileName, DbIconLinkTypeEnum.ImageLink);
            Database.UpdateIconLink(Id, Sound.FileName, DbIconLinkTypeEnum.SoundLink);
            Database.UpdateIconLink(Id, Video.FileName, DbIconLinkTypeEnum.VideoLink);

            // Only an existing icon has stored rows that may have to be removed.
            if (dbIcon is object)
            {
                var currentPropertyIds = Properties.Select(p => p.Id).ToHashSet();
                // Stored property keys that are missing from the current list are collected into a
                // list and then each one is deleted.
                dbIcon.Properties.Where(p => !currentPropertyIds.Contains(p.IconPropertyKey)).Select(p => p.IconPropertyKey).ToList().ForEach(Database.DeleteIconProperty);
    
                var currentScreenPropertyIds = LinkedScreenProperties.Where(p => p.IsLinked).Select(p => p.Id).ToHashSet();
                dbIcon.LinkedScreenProperties.Where(p => !currentScreenPropertyIds.Contains(p.ScreenPropertyKey)).Select(p => p.ScreenPropertyKey).ToList().ForEach(screenPropertyId => Database.DeleteIconScreenProperty(Id, screenPropertyId));
    
                // Collects the keys of every selected node in the tree; stored screens outside
                // this set are deleted.
                var currentScreenIds = Screens.First().Flatten(s => s.Screens).Where(s => s.IsSelected).Select(s => s.Value).ToHashSet();
                dbIcon.Screens.Where(s => !currentScreenIds.Contains(s.ScreenKey)).Select(s => s.ScreenKey).ToList().ForEach(screenId => Database.DeleteIconScreen(Id, screenId));
            }

            Properties.ForEach(p => Database.UpdateIconProperty(p.Id, Id, p.Name, p.Value));
            // AddIconScreenProperty is called for every linked entry, including ones that were
            // already stored.
            LinkedScreenProperties.Where(p => p.IsLinked).ForEach(p => Database.AddIconScreenProperty(Id, p.Id));

            return true;
        }

        private bool Validate()
        {
            if (string.IsNullOrEmpty(Icon.FileName))
            {
                DialogService.OpenMessage("Please select an icon.".Translate());
                return false;
            }

            // Only valid rows are compared, with names trimmed; "Size" and " Size " form one group
            // for two rows, so the counts differ (1 vs 2) and saving stops.
            if (Properties.Where(p => p.IsValid).GroupBy(p => p.Name.Trim()).Count() != Properties.Where(p => p.IsValid).Count())
            {
                DialogService.OpenMessage("No Duplicates Allowed".Translate());
                return false;
            }

            return true;
        }

        private void SetLinkedScreen()
        {
            // A cancelled dialog returns no value and leaves the current link unchanged.
            var linkedScreen = DialogService.GetScreen(MatrixDb);
            if (linkedScreen.HasValue)
            {
                LinkedScreen = new InformationLabelLinkedScreenViewModel(linkedScreen.Value);
                // Choosing a screen resets the list, so every property of the new screen starts
                // unlinked.
                LinkedScreenProperties.Clear();
                LinkedScreenProperties.AddRange(Database.GetScreenProperties(LinkedScreen.Value).Select(sp => new InformationLabelScreenPropertyViewModel(sp, false)));
            }
        }

        private void ClearLinkedScreen()
        {
            // The stored link changes only when Save writes key 0 for it.
            LinkedScreen = null;
            LinkedScreenProperties.Clear();
        }

        private InformationLabelScreenViewModel GetHomeScreen()
        {
            // Only the first screen GetScreens returns becomes the root; First throws if there is
            // none.
            return Database.GetScreens().Select(homeScreen => GetScreen(homeScreen, null)).First();
        }

        private InformationLabelScreenViewModel GetScreen(DbScreen screen, InformationLabelScreenViewModel parent)
        {
            // Each node keeps its parent, which the constructor's ancestor walk depends on, and
            // the recursion loads children for every level.
            var navigationScreen = new InformationLabelScreenViewModel(screen, parent);
            navigationScreen.Screens.AddRange(Database.GetScreens(screen.ScreenKey).Select(s => GetScreen(s, navigationScreen)));
            return navigationScreen;
        }
    }
}
