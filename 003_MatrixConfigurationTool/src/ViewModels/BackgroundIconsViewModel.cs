/*
 * Lets the user pick which devices found on a screen's background are imported as icons onto that
 * screen. Load matches each background point to a database device through FindDevice, wraps each
 * match as a BackgroundPointViewModel and keeps unmatched points for the missing-devices dialog.
 * SelectAll and each item's Import flag are kept in step by OnSelectAllChange and
 * OnItemPropertyChanged, which detach the item handler while they run. Save, which needs Load to
 * have filled ExtractedPoints, repositions and moves an existing icon or creates a new one for
 * each selected point, then records the outcome in Result.
 */
namespace Matrix.ConfigurationTool.ViewModels;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Infragistics.Collections;
using Matrix.Common;
using Matrix.Common.Db;
using Prism.Mvvm;

internal sealed class BackgroundIconsViewModel : BindableBase
{
    /// <summary>
    /// Background points with no matching device, filled by Load and ordered by node address;
    /// HasMissingDevices reports whether any exist.
    /// </summary>
    private readonly List<BackgroundPoint> _missingDevices = new List<BackgroundPoint>();

    private bool _selectAll;

    public BackgroundIconsViewModel(
        IMatrixDB matrixDb,
        IMstStatDB mstStatDb,
        IDialogService dialogService,
        IEnumerable<BackgroundPoint> backgroundDevices,
        DbScreen screen)
    {
        this.DialogService = dialogService;
        this.BackgroundDevices = backgroundDevices;
        this.Screen = screen;
        this.Database = new SystemDatabase(matrixDb, mstStatDb);

        this.Header = "These devices were found on %1's background:".Translate(10939, this.Screen.Description);
        this.SaveCommand = new DelegateCancelCommand(this.Save);
        this.LoadCommand = new DelegateCommand(this.Load);
        this.ShowMissingDevicesCommand = new DelegateCommand(this.ShowMissingDevices);
    }

    private SystemDatabase Database { get; }

    private DbScreen Screen { get; }

    private IDialogService DialogService { get; }

    private IEnumerable<BackgroundPoint> BackgroundDevices { get; }

    public ObservableCollectionExtended<BackgroundPointViewModel> ExtractedPoints { get; } = new();

    /// <summary>
    /// Starts as not saved with no points, so closing without saving leaves Saved false and
    /// ImportedPoints null.
    /// </summary>
    public BackgroundDeviceImportResult Result { get; private set; } = new BackgroundDeviceImportResult(false, null);

    public string Header { get; }

    public ICommand LoadCommand { get; }

    public ICancelCommand SaveCommand { get; }

    public ICommand ShowMissingDevicesCommand { get; }

    public bool SelectAll
    {
        get => this._selectAll;

        set
        {
            this.SetProperty(ref this._selectAll, value);
            // Runs on every set, even when the value is unchanged, pushing the value onto every
            // point's Import flag.
            this.OnSelectAllChange();
        }
    }

    public bool HasMissingDevices => this._missingDevices.Count > 0;

    private void Load()
    {
        try
        {
            this.BackgroundDevices.ForEach(point =>
            {
                // Points whose device cannot be found are skipped here and end up in the missing
                // list below.
                DbDevice? device = this.FindDevice(point.NodeAddress, point.PointAddress);
                if (device.HasValue)
                {
                    this.ExtractedPoints.Add(new BackgroundPointViewModel(this.Database, point, device.Value));
                }
            });
            // Except compares by BackgroundPoint equality and also drops duplicate points, so each
            // missing point is listed once.
            this._missingDevices.AddRange(
                this.BackgroundDevices
                    .Except(this.ExtractedPoints.Select(ep => ep.Model))
                    .OrderBy(bd => bd.NodeAddress)
                    .ToList());

            // The field is set directly, not through SelectAll, so the points' Import flags are
            // not overwritten; All on an empty list gives true.
            this._selectAll = this.ExtractedPoints.All(ep => ep.Import);
            // The handler is attached only after every point is added, so building the list does
            // not recompute SelectAll.
            this.ExtractedPoints.ItemPropertyChanged += this.OnItemPropertyChanged;
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.HasMissingDevices)));
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.SelectAll)));
        }
        catch (Exception x)
        {
            // Any failure, including a duplicate key while FindDevice builds its dictionaries, is
            // logged and shown as a message instead of propagating.
            LoggerProvider.Current.Log(x);
            this.DialogService.OpenMessage("Problem while importing the dxf file. Please check log for more details.".Translate(11074));
        }
    }

    public bool Save(bool a)
    {
        // Detached and not reattached here, so nothing done during the import recomputes
        // SelectAll.
        this.ExtractedPoints.ItemPropertyChanged -= this.OnItemPropertyChanged;

        // Only points marked for import, with a network other than -1 and a non-blank node
        // address, are written.
        var importedPoints = this.ExtractedPoints.Where(ep => ep.Import && ep.Network.Value.Value != -1 && !string.IsNullOrWhiteSpace(ep.Node.Value.Address)).ToList();
        this.DialogService.ShowProgress(progressReporter =>
            importedPoints.ForEachWithProgress(
                point =>
                {
                    // Each point's database work runs on the UI thread, and the DoEvents call at
                    // its end lets the window process pending messages between points.
                    Application.Current.InvokeUi(() =>
                    {
                        var device = this.Database.GetDevice(
                            point.Network.Value.Value,
                            point.Node.Value.Address,
                            point.DeviceAddress);

                        // Is there already an icon on the screen for this device
                        var existingIconKeys = this.Database.GetDeviceIcons(device.NetworkNum, device.NodeAddress, device.Address).ToList();
                        // An existing icon is reused only when the point carries a placement;
                        // without one, a new icon is created even if the device already has icons.
                        if (point.HasPlacement && existingIconKeys.Count > 0)
                        {
                            // Only the first icon and its first screen record are updated; if that
                            // icon has no screen record, nothing is written for this point.
                            var existingIconKey = existingIconKeys[0];
                            var iconScreens = this.Database.GetIconScreens(existingIconKey.IconKey).ToList();
                            if (iconScreens.Count > 0)
                            {
                                var iconScreen = iconScreens[0];
                                iconScreen.Height = point.Height;
                                iconScreen.Width = point.Width;
                                iconScreen.Top = point.Top;
                                iconScreen.Left = point.Left;

                                // Reset the placement of the existing icon when the background icons are imported
                                this.Database.WriteIconScreen(
                                    iconScreen.IconKey,
                                    iconScreen.ScreenKey,
                                    point.Height,
                                    point.Width,
                                    point.Top,
                                    point.Left);

                                // Move icon to the current screen
                                this.Database.MoveIconScreen(iconScreen.IconKey, iconScreen.ScreenKey, this.Screen.ScreenKey);
                            }
                        }
                        else
                        {
                            // The icon file name is the device type's Icon plus .png; with no
                            // matching type it is just ".png".
                            var deviceType = this.Database.GetDeviceTypes().FirstOrDefault(dt => dt.Id == device.DeviceType);
                            // The new icon key is kept on the point, so it is available through
                            // Result.
                            point.IconKey = this.Database.CreateIcon(
                                $"{deviceType?.Icon}.png",
                                point.Height,
                                point.Width,
                                point.Top,
                                point.Left,
                                this.Screen.ScreenKey,
                                device.NetworkNum,
                                device.NodeAddress,
                                device.Address);
                        }

                        System.Windows.Forms.Application.DoEvents();
                    });
                },
                progressReporter),
            "Currently importing...".Translate(6368));

        // Set only after ShowProgress returns; it holds every filtered point, and points that took
        // the reuse branch keep whatever IconKey they already had.
        this.Result = new BackgroundDeviceImportResult(true, importedPoints);
        return true;
    }

    private void ShowMissingDevices()
    {
        this.DialogService.ShowMissingExtractedPoints(this._missingDevices, this.Screen.Description);
    }

    private void OnSelectAllChange()
    {
        // Detaching stops each Import assignment from recomputing SelectAll and raising its
        // notification while the loop is still changing items.
        this.ExtractedPoints.ItemPropertyChanged -= this.OnItemPropertyChanged;
        this.ExtractedPoints.ForEach(ep => ep.Import = this.SelectAll);
        this.ExtractedPoints.ItemPropertyChanged += this.OnItemPropertyChanged;
    }

    private DbDevice? FindDevice(string nodeAddress, string deviceAddress)
    {
        // Device lists and dictionaries are rebuilt from the database on every call, which happens
        // once per background point during Load.
        var devices = this.Database.GetDevices().ToList();
        try
        {
            // Devices that already have an icon, keyed by GetDeviceKey; Distinct collapses a
            // device with several icons, and any remaining duplicate key makes ToDictionary throw.
            var iconDevices = this.Database.GetDeviceIcons()
                .Select(d => this.Database.GetDevice(d.NetworkNum, d.NodeAddress, d.PointAddress))
                .Distinct()
                .ToDictionary(d => this.Database.GetDeviceKey(d.NetworkNum, d.NodeAddress, d.Address));
            // Devices with no icon yet, keyed the same way.
            var nonIconDevices = devices.Except(iconDevices.Values)
                .ToDictionary(d => this.Database.GetDeviceKey(d.NetworkNum, d.NodeAddress, d.Address));

            // A null node address searches every node.
            var nodes = this.GetNodes(nodeAddress).ToList();

            // First look of non-icon devices
            foreach (var node in nodes)
            {
                // The key combines each candidate node's network and address with the point's
                // device address, so a node address present on several networks is tried on each
                // in GetNodes order.
                if (nonIconDevices.TryGetValue(this.Database.GetDeviceKey(node.NetworkNum, node.Address, deviceAddress), out var device))
                {
                    return device;
                }
            }

            // if there wasn't a non-icon device look for an icon device
            foreach (var node in nodes)
            {
                // A device that already has an icon is used only when no icon-free device matched
                // on any node.
                if (iconDevices.TryGetValue(this.Database.GetDeviceKey(node.NetworkNum, node.Address, deviceAddress), out var device))
                {
                    return device;
                }
            }
        }
        catch (Exception exception)
        {
            throw exception;
        }

        // Null means nothing matched, which sends the point to the missing list.
        return null;
    }

    private IEnumerable<DbNode> GetNodes(string node)
    {
        if (node is not null)
        {
            return this.Database.GetNodes().Where(n => n.Address == node).ToList();
        }

        return this.Database.GetNodes();
    }

    private void OnItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
    {
        // The handler detaches itself while it runs and reattaches at the end.
        this.ExtractedPoints.ItemPropertyChanged -= this.OnItemPropertyChanged;
        switch (e.PropertyName)
        {
            case nameof(BackgroundPointViewModel.Import):
                // SelectAll becomes true exactly when every point is marked, set through the field
                // so the points' flags are left alone.
                this._selectAll = this.ExtractedPoints.All(ep => ep.Import);
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.SelectAll)));
                break;
            default:
                break;
        }

        this.ExtractedPoints.ItemPropertyChanged += this.OnItemPropertyChanged;
    }
}
