/*
 * Loads editable lists from DAO recordsets into view models and writes user edits back to the same
 * tables. Each collection's LoadInternal reads its rows and sorts them by caption or description.
 * Icon rows are split among the lists by which of their key columns are nonzero. Each Save walks
 * the whole table with a bulk updater and rewrites only rows whose view model is dirty.
 * Information labels also keep per-icon media files in IconLink, written through the open Database
 * after the bulk pass. LinkedMediaViewModel turns link records into one file value per media type
 * and reports dirty when any of them has changed.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
  /// <summary>
  /// Lists Icon rows whose MacroKey, AudioGroupKey and ScreenKey are all 0 and that no DeviceIcon
  /// row references, each with its linked media files.
  /// </summary>
  internal sealed class InformationLabelsViewModel : ItemCollectionViewModel<InformationLabelViewModel>
  {
    /// <summary>
    /// The locator and dialog are kept only to hand to each label view model when it is built.
    /// </summary>
    public InformationLabelsViewModel(DaoDatabase database, SystemFileLocator fileLocator, IFileDialog2 fileDialog)
      : base(database, TranslatorExtensions.Translate("Information Labels", 1076))
    {
      FileLocator = fileLocator;
      FileDialog = fileDialog;
    }

    private SystemFileLocator FileLocator { get; }

    private IFileDialog2 FileDialog { get; }
    /// <summary>
    /// IconLink and DeviceIcon are read first because the Icon filter and each label's link list
    /// depend on them.
    /// </summary>
    protected override void LoadInternal()
    {
      IReadOnlyCollection<IconLink> iconLinks;
      // ToList materializes the links while the recordset is still open, since the using block
      // disposes it right after.
      using (var iconLinkRecords = Database.GetRecordset("SELECT * FROM [IconLink]"))
        iconLinks = iconLinkRecords.Select(iconLink => new IconLink(iconLinkRecords)).ToList();

      // Icon keys used by devices; those icons are excluded from the label list, and the set gives
      // a cheap lookup per Icon row.
      HashSet<int> deviceIcons;
      using (var records = Database.GetRecordset("SELECT * FROM [DeviceIcon]"))
        deviceIcons = records
          .Select(deviceIcon => (int)deviceIcon["IconKey"])
          .ToHashSet();

      // Example: an Icon row with IconKey 5 and all three keys 0 is listed unless DeviceIcon holds
      // IconKey 5, and its label receives exactly the IconLink entries with IconId 5.
      using (var records = Database.GetRecordset("SELECT * FROM [Icon] WHERE MacroKey = 0 AND AudioGroupKey = 0 AND ScreenKey = 0"))
        AddRange(records
          .Where(i => !deviceIcons.Contains((int)i["IconKey"]))
          .Select(x => new InformationLabelViewModel(x, FileLocator, FileDialog, iconLinks.Where(link => link.IconId == (int)x["IconKey"]).ToList()))
          .OrderBy(n => n.Caption.Value));
    }

    /// <summary>
    /// The dotted paths such as LinkedMedia.Document bind a column to a file value nested inside
    /// the label's media view model.
    /// </summary>
    protected override IEnumerable<PropertyDefinitionViewModel> GetItemProperties()
    {
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Caption", 5495), nameof(InformationLabelViewModel.Caption));
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Icon", 6283), nameof(InformationLabelViewModel.Icon));
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Linked Text", 6124), $"{nameof(InformationLabelViewModel.LinkedMedia)}.{nameof(LinkedMediaViewModel.Document)}");
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Linked Picture", 1140), $"{nameof(InformationLabelViewModel.LinkedMedia)}.{nameof(LinkedMediaViewModel.Image)}");
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Linked Sound", 1141), $"{nameof(InformationLabelViewModel.LinkedMedia)}.{nameof(LinkedMediaViewModel.Audio)}");
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Linked Video", 1142), $"{nameof(InformationLabelViewModel.LinkedMedia)}.{nameof(LinkedMediaViewModel.Video)}");
    }

    /// <summary>
    /// Runs in two phases: a bulk pass over Icon for captions and icon paths, then per-item
    /// IconLink writes through the regular connection. The bulk update is ended before
    /// Database.Open, and the finally block closes the database even when a link write throws.
    /// </summary>
    protected override void Save()
    {
      using (var updater = new DaoDatabaseBulkOperation(Database.FilePath, MatrixDb.MatDBPwd))
      {
        // Icon rows are matched by IconKey, so an Id that appears twice in the collection makes
        // ToDictionary throw before anything is written.
        var labelsById = this.ToDictionary(i => i.Id);

        updater.BeginUpdate("Icon");
        while (!updater.IsEndOfFile)
        {
          var iconId = (int)updater.GetValue("IconKey");
          var icon = labelsById.GetValueOrDefault(iconId);
          // Icon rows that belong to other lists have no entry here, so the null check skips them.
          // Only Caption and FilePath are rewritten for dirty labels.
          if (icon?.IsDirty == true)
          {
            updater.BeginEditRecord();
            updater.SetValue("Caption", icon.Caption.Value);
            updater.SetValue("FilePath", icon.Icon.Value);
            updater.EndRecord();
          }

          // MoveNext is called for every row, edited or not; the loop relies on it to reach
          // IsEndOfFile.
          updater.MoveNext();
        }

        updater.EndUpdate();

        Database.Open();
        try
        {
          // Every label is visited, because SaveLinkedMediafile itself skips file values that are
          // unchanged.
          foreach (var item in this)
          {
            SaveLinkedMediafile(item.Id, item.LinkedMedia.Document, DbIconLinkTypeEnum.Document);
            SaveLinkedMediafile(item.Id, item.LinkedMedia.Image, DbIconLinkTypeEnum.Image);
            SaveLinkedMediafile(item.Id, item.LinkedMedia.Audio, DbIconLinkTypeEnum.Audio);
            SaveLinkedMediafile(item.Id, item.LinkedMedia.Video, DbIconLinkTypeEnum.Video);
          }
        }
        finally
        {
          Database.Close();
        }
      }
    }

    /// <summary>
    /// Keeps at most one IconLink row per icon and link type. A cleared value deletes that row; any
    /// other value updates the existing row or starts a new one. Example: clearing icon 7's picture
    /// runs a DELETE for IconKey 7 and the Image link type.
    /// </summary>
    private void SaveLinkedMediafile(int iconId, FileValueViewModel file, DbIconLinkTypeEnum linkType)
    {
      if (file.IsDirty)
      {
        if (string.IsNullOrEmpty(file.Value))
        {
          Database.Execute($"DELETE FROM [IconLink] WHERE [IconKey]={iconId} AND [LinkType]={(int)linkType}");
        }
        else
        {
          using (var records = Database.GetRecordset($"SELECT * FROM [IconLink] WHERE [IconKey]={iconId} AND [LinkType]={(int)linkType}"))
          {
            // An empty result means this icon has no link of this type yet, so a new record is
            // begun and its two key columns are filled in.
            if (records.IsEof)
            {
              records.BeginNewRecord();
              records["IconKey"] = iconId;
              records["LinkType"] = (int)linkType;
            }

            // LinkedFile is set the same way for both a new row and an existing one.
            records["LinkedFile"] = file.Value;
          }
        }
      }
    }
  }

  /// <summary>
  /// Snapshot of one IconLink row; the information label list groups these by IconId so each label
  /// gets its own files.
  /// </summary>
  internal sealed class IconLink : ILink
  {
    public IconLink(IRecordset record)
    {
      IconId = (int)record["IconKey"];
      LinkType = (DbIconLinkTypeEnum)(int)record["LinkType"];
      FileName = (string)record["LinkedFile"];
    }

    /// <summary>
    /// Id of Icon.
    /// </summary>
    public int IconId { get; }

    /// <summary>
    /// Type of file.
    /// </summary>
    public DbIconLinkTypeEnum LinkType { get; }

    /// <summary>
    /// Name of the file.
    /// </summary>
    public string FileName { get; }
  }

  /// <summary>
  /// Snapshot of one device link row keyed by device and status class. PlayOnAlarm becomes
  /// IsAutoActivated, which StatusClassIconViewModel uses to pick its initial auto-activate type.
  /// </summary>
  internal class DeviceLink : ILink
  {
    public DeviceLink(IRecordset record)
    {
      DeviceId = (int)record["DeviceKey"];
      StatusClassId = (int)record["StatusClass"];
      LinkType = (DbIconLinkTypeEnum)(int)record["LinkType"];
      FileName = (string)record["LinkedFile"];
      IsAutoActivated = (bool)record["PlayOnAlarm"];
    }

    public int DeviceId { get; }

    public int StatusClassId { get; }

    /// <summary>
    /// Type of file.
    /// </summary>
    public DbIconLinkTypeEnum LinkType { get; }

    /// <summary>
    /// Name of the file.
    /// </summary>
    public string FileName { get; }

    public bool IsAutoActivated { get; }
  }

  /// <summary>
  /// Reads IconPath with ToString rather than the cast used for the other string columns in this
  /// file.
  /// </summary>
  internal class StatusClassIcon
  {
    public StatusClassIcon(IRecordset record)
    {
      IconId = (int)record["IconKey"];
      StatusClassId = (int)record["StatusClassNum"];
      FileName = record["IconPath"].ToString();
    }

    public int IconId { get; }

    public int StatusClassId { get; }

    public string FileName { get; }
  }

  /// <summary>
  /// The name is translated with Description as the text and NumDescription as the number, the same
  /// pair form used for the fixed labels here. Index comes from the caller, not from the record.
  /// </summary>
  internal class StatusClass
  {
    public StatusClass(IRecordset record, int index)
    {
      Id = (int)record["StatusClass"];
      Name = TranslatorExtensions.Translate((string)record["Description"], (int)record["NumDescription"]);
      Index = index;
    }

    public int Id { get; }

    public int Index { get; }

    public string Name { get; }
  }

  /// <summary>
  /// Bundles one status class's icon file name with its device links, as input for
  /// StatusClassIconViewModel.
  /// </summary>
  internal sealed class StatusClassDeviceLinks
  {
    public StatusClassDeviceLinks(int statusClassId, string iconFileName, IReadOnlyCollection<DeviceLink> links)
    {
      StatusClassId = statusClassId;
      Links = links;
      IconFileName = iconFileName;
    }

    public int StatusClassId { get; }

    public string IconFileName { get; }

    public IReadOnlyCollection<DeviceLink> Links { get; }
  }

  /// <summary>
  /// For each media type, the first link of that type supplies the initial file name. It is null
  /// when there is none, and further links of the same type are ignored. Each file value targets
  /// its own folder from the locator.
  /// </summary>
  internal class LinkedMediaViewModel : IDirtyTracker
  {
    public LinkedMediaViewModel(IReadOnlyCollection<ILink> links, SystemFileLocator fileLocator, IFileDialog2 fileDialog)
    {
      Document = new FileValueViewModel(
        links.FirstOrDefault(link => link.LinkType == DbIconLinkTypeEnum.Document)?.FileName,
        new FileDestination(fileLocator, dir => dir.Documents),
        fileDialog,
        false);

      Image = new FileValueViewModel(
        links.FirstOrDefault(link => link.LinkType == DbIconLinkTypeEnum.Image)?.FileName,
        new FileDestination(fileLocator, dir => dir.Images),
        fileDialog,
        false);

      Audio = new FileValueViewModel(
        links.FirstOrDefault(link => link.LinkType == DbIconLinkTypeEnum.Audio)?.FileName,
        new FileDestination(fileLocator, dir => dir.Audio),
        fileDialog,
        false);

      Video = new FileValueViewModel(
        links.FirstOrDefault(link => link.LinkType == DbIconLinkTypeEnum.Video)?.FileName,
        new FileDestination(fileLocator, dir => dir.Videos),
        fileDialog,
        false);
    }

    public FileValueViewModel Document { get; }

    public FileValueViewModel Image { get; }

    public FileValueViewModel Audio { get; }

    public FileValueViewModel Video { get; }

    #region Implementation of IDirtyTracker

    /// <inheritdoc />
    public bool IsDirty => Document.IsDirty || Image.IsDirty || Audio.IsDirty || Video.IsDirty;

    #endregion
  }

  /// <summary>
  /// Adds the status class icon file and an auto-activate choice to the four media files of one
  /// status class.
  /// </summary>
  internal sealed class StatusClassIconViewModel : LinkedMediaViewModel
  {
    public StatusClassIconViewModel(StatusClassDeviceLinks statusClassDeviceLinks,
      SystemFileLocator fileLocator, IFileDialog2 fileDialog, IReadOnlyCollection<SelectorViewModel> autoActivates)
      : base(statusClassDeviceLinks.Links, fileLocator, fileDialog)
    {
      StatusClassId = statusClassDeviceLinks.StatusClassId;
      Icon = new FileValueViewModel(
        statusClassDeviceLinks.IconFileName,
        new FileDestination(fileLocator, dir => dir.DeviceIcons),
        fileDialog,
        false);

      // LinkType of the first auto-activated link, or null when no link has PlayOnAlarm set.
      var autoActivate = statusClassDeviceLinks.Links.FirstOrDefault(l => l.IsAutoActivated)?.LinkType;
      var none = autoActivates.FirstOrDefault(a => a.Id == -1);
      // With no auto-activated link the predicate holds for every selector, so the first entry of
      // autoActivates becomes the initial choice. Otherwise the selector whose Id equals the link
      // type's integer value is chosen. The entry with Id -1 is passed separately as the third
      // argument.
      AutoActivate = new SelectionValueViewModel(
        autoActivates.FirstOrDefault(aa => autoActivate == null || aa.Id == (int)autoActivate),
        autoActivates,
        none);
    }

    public int StatusClassId { get; }

    public FileValueViewModel Icon { get; }

    public SelectionValueViewModel AutoActivate { get; }
  }

  /// <summary>
  /// ToArray takes a snapshot of the sequence before adding it; the list counts as dirty as soon as
  /// any status class entry is.
  /// </summary>
  internal sealed class StatusClassIconsViewModel : List<StatusClassIconViewModel>, IDirtyTracker
  {
    public StatusClassIconsViewModel(IEnumerable<StatusClassIconViewModel> items)
    {
      AddRange(items.ToArray());
    }

    #region Implementation of IDirtyTracker

    /// <inheritdoc />
    public bool IsDirty => this.Any(item => item.IsDirty);

    #endregion
  }

  /// <summary>
  /// The initial macro is the selector whose Id matches the row's MacroKey, or null when none
  /// matches.
  /// </summary>
  internal sealed class MacroButtonViewModel : ButtonViewModel
  {
    public MacroButtonViewModel(IRecordset record, SystemFileLocator fileLocator, IFileDialog2 fileDialog, IReadOnlyCollection<SelectorViewModel> macros, IReadOnlyCollection<SelectorViewModel> screens)
      : base(record, fileLocator, fileDialog, screens, true)
    {
      Macro = new SelectionValueViewModel(macros.FirstOrDefault(nt => nt.Id == (int)record["MacroKey"]), macros, null);
    }

    public SelectionValueViewModel Macro { get; }
  }

  internal sealed class MacroButtonsViewModel : ButtonsViewModel<MacroButtonViewModel>
  {
    public MacroButtonsViewModel(DaoDatabase database, SystemFileLocator fileLocator, IFileDialog2 fileDialog)
      : base(database, fileLocator, fileDialog, TranslatorExtensions.Translate("Macro Button", 6300))
    {
    }

    /// <summary>
    /// Screens is handed to each button only after base.LoadInternal has run.
    /// </summary>
    protected override void LoadInternal()
    {
      base.LoadInternal();

      var macros = Database.GetSelectors("SELECT * FROM [Macros]", "MacroKey", "Description");
      // Because of the inner join, an icon with no IconScreen row is not listed, and one with
      // several IconScreen rows appears once per row. MacroKey <> 0 keeps only icons bound to a
      // macro.
      using (var records = Database.GetRecordset("SELECT * FROM [Icon] INNER JOIN [IconScreen] ON [Icon].IconKey = [IconScreen].IconKey WHERE [Icon].MacroKey <> 0"))
        AddRange(records
          .Select(x => new MacroButtonViewModel(x, FileLocator, FileDialog, macros, Screens))
          .OrderBy(n => n.Caption.Value));
    }

    protected override IEnumerable<PropertyDefinitionViewModel> GetItemProperties()
    {
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Caption", 5495), nameof(MacroButtonViewModel.Caption));
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Screen", 1550), nameof(MacroButtonViewModel.Screen));
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Macro ", 2192), nameof(MacroButtonViewModel.Macro));
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Icon", 6283), nameof(MacroButtonViewModel.Icon));
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Icon Size", 9581), nameof(MacroButtonViewModel.IconWidth));
    }

    /// <summary>
    /// Writes 0 when no macro is selected; the information label query treats a MacroKey of 0 as
    /// unbound.
    /// </summary>
    protected override void UpdateIconAssociation(DaoDatabaseBulkOperation updater, MacroButtonViewModel icon)
    {
      updater.SetValue("MacroKey", icon.Macro.Value?.Id ?? 0);
    }
  }

  /// <summary>
  /// Reads the Icon table's ScreenKey through the qualified column name of the joined row, as the
  /// target screen. This is separate from the Screen the base class handles.
  /// </summary>
  internal sealed class NavigationIconViewModel : ButtonViewModel
  {
    public NavigationIconViewModel(IRecordset record, SystemFileLocator fileLocator, IFileDialog2 fileDialog, IReadOnlyCollection<SelectorViewModel> screens)
      : base(record, fileLocator, fileDialog, screens, false)
    {
      NavigationScreen = new SelectionValueViewModel(screens.FirstOrDefault(nt => nt.Id == (int)record["Icon.ScreenKey"]), screens, null);
    }

    public SelectionValueViewModel NavigationScreen { get; }
  }

  internal sealed class NavigationIconsViewModel : ButtonsViewModel<NavigationIconViewModel>
  {
    public NavigationIconsViewModel(DaoDatabase database, SystemFileLocator fileLocator, IFileDialog2 fileDialog)
      : base(database, fileLocator, fileDialog, TranslatorExtensions.Translate("Navigational Button Icons", 1238))
    {
    }

    protected override void LoadInternal()
    {
      base.LoadInternal();

      // Same join as the macro buttons, but ScreenKey <> 0 keeps only icons that lead to a screen.
      using (var records = Database.GetRecordset("SELECT * FROM [Icon] INNER JOIN [IconScreen] ON [Icon].IconKey = [IconScreen].IconKey WHERE [Icon].ScreenKey <> 0"))
        AddRange(records
          .Select(x => new NavigationIconViewModel(x, FileLocator, FileDialog, Screens))
          .OrderBy(n => n.Caption.Value));
    }

    protected override IEnumerable<PropertyDefinitionViewModel> GetItemProperties()
    {
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Caption", 5495), nameof(NavigationIconViewModel.Caption));
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Screen", 1550), nameof(NavigationIconViewModel.Screen));
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Target Screen", 9866), nameof(NavigationIconViewModel.NavigationScreen));
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Icon", 6283), nameof(NavigationIconViewModel.Icon));
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Icon Size", 9581), nameof(NavigationIconViewModel.IconWidth));
    }

    /// <summary>
    /// Writes 0 when no target screen is selected; such an icon no longer matches the navigation
    /// query on the next load.
    /// </summary>
    protected override void UpdateIconAssociation(DaoDatabaseBulkOperation updater, NavigationIconViewModel icon)
    {
      updater.SetValue("ScreenKey", icon.NavigationScreen.Value?.Id ?? 0);
    }
  }

  internal sealed class NetworkViewModel : ItemViewModel
  {
    /// <summary>
    /// Type starts as null when the row's AppType is not among the offered types.
    /// </summary>
    public NetworkViewModel(IRecordset record, IReadOnlyCollection<SelectorViewModel> networkTypes)
    {
      Id = (int)record["NetworkKey"];
      Description = new TextValueViewModel(record["Description"].ToString(), 15);
      Type = new SelectionValueViewModel(networkTypes.FirstOrDefault(nt => nt.Id == (int)record["AppType"]), networkTypes, null);
    }

    public int Id { get; }

    public TextValueViewModel Description { get; }

    public SelectionValueViewModel Type { get; }
  }

  internal sealed class NetworksViewModel : ItemCollectionViewModel<NetworkViewModel>
  {
    public NetworksViewModel(DaoDatabase database, IMstStatDB mstStatDb)
      : base(database, TranslatorExtensions.Translate("Networks", 6005))
    {
      MstStatDb = mstStatDb;
    }

    private IMstStatDB MstStatDb { get; }

    /// <summary>
    /// Network key 1 is left out both when collecting used types and when listing networks.
    /// </summary>
    protected override void LoadInternal()
    {
      HashSet<int> usedNetworkTypes;
      // The interpolated constant produces the condition NetworkKey <> 1.
      using (var records = Database.GetRecordset($"SELECT AppType FROM [Network] WHERE NetworkKey <> {1}"))
        usedNetworkTypes = records.Select(network => (int)network[0]).ToHashSet();

      // Offers every type already used by a listed network, so existing values stay selectable,
      // plus class-2 types that Brand allows. Example: a network of a type Brand disallows still
      // sees that type, and types are sorted by short name.
      var types = MstStatDb.GetAppTypes()
        .Where(appType => usedNetworkTypes.Contains(appType.Id) || appType.AppClass.Id == 2 && Brand.IsAppTypeAllowed((Matrix.Common.Interop.LdcSharedKernel.AppType)appType.Id))
        .Select(appType => new SelectorViewModel(appType.Id, appType.ShortName))
        .OrderBy(appType => appType.Name)
        .ToList();
      using (var records = Database.GetRecordset("SELECT * FROM [Network]"))
        AddRange(records
          .Where(x => (int)x["NetworkKey"] != 1)
          .Select(x => new NetworkViewModel(x, types))
          .OrderBy(n => n.Description.Value));
    }

    protected override IEnumerable<PropertyDefinitionViewModel> GetItemProperties()
    {
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Description", 2169), nameof(NetworkViewModel.Description));
      yield return new PropertyDefinitionViewModel(TranslatorExtensions.Translate("Type", 2213), nameof(NetworkViewModel.Type));
    }

    /// <summary>
    /// Uses the same full-table scan as the label save. Network key 1 was never loaded, so its row
    /// is never rewritten.
    /// </summary>
    protected override void Save()
    {
      using (var updater = new DaoDatabaseBulkOperation(Database.FilePath, MatrixDb.MatDBPwd))
      {
        var networksById = this.ToDictionary(n => n.Id);

        updater.BeginUpdate("Network");
        while (!updater.IsEndOfFile)
        {
          var networkKey = (int)updater.GetValue("NetworkKey");
          var network = networksById.GetValueOrDefault(networkKey);
          if (network?.IsDirty == true)
          {
            updater.BeginEditRecord();
            updater.SetValue("Description", network.Description.Value);
            // Writes 17 as the AppType when no type is selected.
            updater.SetValue("AppType", network.Type.Value?.Id ?? 17);
            updater.EndRecord();
          }

          updater.MoveNext();
        }

        updater.EndUpdate();
      }
    }
  }
}
