/*
 * Hosts the main configuration window, which puts the smoke-control schematics beside the
 * floorplan and connects the view model to the FloorplanControl. Wiring happens in two stages. The
 * constructor sets the view model and builds the child views. OnLoaded waits until layout sizes
 * exist, then places the resize window and registers the view container. It also routes each
 * floorplan event from the view model to the matching FloorplanControl command before starting the
 * load. The floorplan context menu is rebuilt each time it opens, based on the current selection,
 * the clipboard and the kind of element selected.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Matrix.Common;
using Matrix.Common.Ui.Views;
using Matrix.ConfigurationTool.Modularization.SmokeControl;
using Matrix.ConfigurationTool.ViewModels;
using Matrix.ConfigurationTool.Views;
using Honeywell.Ldc.Ui;
using Prism;
using Screen = System.Windows.Forms.Screen;

namespace Matrix.ConfigurationTool
{
    public sealed partial class ConfigurationToolWindow: Window
    {
        /// <summary>
        /// DataContext is set before InitializeComponent, so XAML bindings resolve against the view
        /// model as soon as they are created.
        /// </summary>
        internal ConfigurationToolWindow(ConfigurationToolWindowViewModel viewModel)
        {
            DataContext = viewModel;

            InitializeComponent();

            // The schematics views have internal constructors, so the window makes them where it
            // shows them: the buildings beside the screen tree, a building's schematic over the plan.
            SchematicsTree.Content = new SmokeControlSchematicsControl();
            BuildingSchematic.Content = new SmokeControlBuildingSchematic(viewModel.SmokeControlSchematics.BuildingSchematic);

            ResizeWindow = new IconResizeWindow(viewModel.ResizeWindow);

            // The rest of the wiring waits for Loaded, because it needs the actual sizes and
            // screen positions of the floorplan controls.
            Loaded += OnLoaded;
            KeyUp  += OnKeyUp;
        }

        private IconResizeWindow ResizeWindow { get; }

        /// <summary>
        /// Recovers the view model by casting DataContext, so it assumes DataContext still holds
        /// the instance given to the constructor.
        /// </summary>
        private ConfigurationToolWindowViewModel ViewModel => (ConfigurationToolWindowViewModel)DataContext;

        /// <summary>
        /// Makes this window the application's main window. It then registers the floorplan
        /// editor's on-screen area as the view container: the primary screen's left edge, the
        /// editor's screen Y, and the editor's actual width and height.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            Application.Current.MainWindow = this;

            ViewContainerProvider.Current = new ViewContainer(new Rect(
                                                                  x: Screen.PrimaryScreen.Bounds.Left,
                                                                  y: FloorplanEditor.PointToScreen(new Point()).Y,
                                                                  width: FloorplanEditor.ActualWidth,
                                                                  height: FloorplanEditor.ActualHeight));

            // This is to get around the floor plan loading after the resize window causing it to display incorrectly
            ResizeWindow.Show();
            ResizeWindow.Hide();

            // Centres the resize window horizontally on the primary screen: screen left 0, width
            // 1920 and window width 400 give Left 960 - 200 = 760. Top uses ActualHeight, which
            // has a value because the window was shown once above.
            ResizeWindow.Owner   = this;
            ResizeWindow.Left    = Screen.PrimaryScreen.Bounds.Left + Screen.PrimaryScreen.Bounds.Width/2d - ResizeWindow.Width/2d;
            ResizeWindow.Top     = FloorplanControl.ActualHeight - ResizeWindow.ActualHeight/4d;
            Closing             += OnClosing;

            // The view model's Exit and the window's Closing both end in OnClosing. Each floorplan
            // handler forwards one view-model request to a FloorplanControl command. They are all
            // wired before LoadCommand runs, so events raised while loading reach the floorplan; a
            // null LoadCommand is skipped.
            ViewModel.Exit                   += OnClosing;
            ViewModel.FloorplanPostInitialize += (_,_) => FloorplanControl.PostInitializeCommand.Execute(null);
            ViewModel.FloorplanIconZoomed+= (_, zoomArgs) => FloorplanControl.ZoomIconCommand.Execute(zoomArgs);
            ViewModel.FloorplanIconMoved     += (_, moveArgs) => FloorplanControl.MoveIconCommand.Execute(moveArgs);
            ViewModel.FloorplanSave   += (_, filePath) => FloorplanControl.SaveDrawingCommand.Execute(filePath);
            ViewModel.FloorplanIconSelect+= (_, icon) => FloorplanControl.SelectIconCommand.Execute(icon);
            ViewModel.FloorplanCreateImage+= (_, filePath) => FloorplanControl.AddImageCommand.Execute(filePath);
            ViewModel.FloorplanClearDrawingElements += (_, _) => FloorplanControl.ClearDrawingElementsCommand.Execute(null);
            ViewModel.FloorplanSetSelectedIconWidth += (_, width) => FloorplanControl.SetSelectIconWidthComand.Execute(width);
            FloorplanControl.Screens   = ViewModel;
            ViewModel.LoadCommand?.Execute(null);
        }

        /// <summary>
        /// Closes the owned resize window and then shuts down the whole application, whichever of
        /// its two events triggered it.
        /// </summary>
        private void OnClosing(object sender, EventArgs e)
        {
            ResizeWindow.Close();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Any Delete key-up that bubbles up to the window deletes the current floorplan selection.
        /// </summary>
        private void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                FloorplanControl.DeleteSelectedCommand.Execute(null);
            }
        }

        /// <summary>
        /// Rebuilds the menu from scratch each time it becomes visible; the change to hidden
        /// (NewValue false) is ignored.
        /// </summary>
        private void OnFloorplanContextMenuIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                return;
            }

            var contextMenu = (ContextMenu)sender;
            contextMenu.Items.Clear();

            // selectedIcon is set only when exactly one element is selected, that element is an
            // Icon, and its data context is a FloorplanIconViewModel. It controls whether the
            // Navigate and Properties items appear.
            var selected         = FloorplanControl.SelectedElements.ToList();
            FloorplanIconViewModel selectedIcon = null;
            var                  singleSelect    = selected.Count == 1;
            if (singleSelect)
            {
                if (selected[index: 0] is Icon icon)
                {
                    selectedIcon = FloorplanControl.GetIconDataContext(icon) as FloorplanIconViewModel;
                }
            }

            MenuItem CreateMenuItem(string header, ICommand command, object commandParameter)
            {
                return new()
                       {
                           Header           = header,
                           Command          = command,
                           CommandParameter = commandParameter,
                       };
            }

            var selectSubMenu = CreateMenuItem(header: "Select".Translate(4467), command: null, commandParameter: null);
            selectSubMenu.Items.Add(CreateMenuItem(header: "All Points".Translate(6376), command: FloorplanControl.SelectCommand,      commandParameter: SelectedType.Icon));
            selectSubMenu.Items.Add(CreateMenuItem(header: "All Non-Point Objects".Translate(6377), command: FloorplanControl.SelectCommand,      commandParameter: SelectedType.DrawingElement));
            selectSubMenu.Items.Add(CreateMenuItem(header: "All Objects".Translate(6378), command: FloorplanControl.SelectCommand,      commandParameter: SelectedType.All));
            contextMenu.Items.Add(selectSubMenu);

            contextMenu.Items.Add(new Separator());

            if (selected.Count > 0)
            {
                contextMenu.Items.Add(CreateMenuItem(header: "Cut".Translate(4416), command: FloorplanControl.CutCommand,  commandParameter: null));
                contextMenu.Items.Add(CreateMenuItem(header: "Copy".Translate(4415), command: FloorplanControl.CopyCommand, commandParameter: null));
            }

            if (FloorplanControl.CanPaste())
            {
                contextMenu.Items.Add(CreateMenuItem(header: "Paste".Translate(4454), command: FloorplanControl.PasteCommand, commandParameter: null));
            }

            // Keeps two separators from sitting next to each other. With nothing selected and
            // nothing to paste, the last item is still the separator after Select, so the menu
            // reads Select, separator, Delete.
            if (contextMenu.Items[index: contextMenu.Items.Count - 1] is not Separator)
            {
                contextMenu.Items.Add(new Separator());
            }

            // Delete is offered every time, even when nothing is selected.
            contextMenu.Items.Add(CreateMenuItem(header: "Delete".Translate(793), command: FloorplanControl.DeleteSelectedCommand, commandParameter: null));

            if (FloorplanControl.SelectedTypes == SelectedType.Icon)
            {
                contextMenu.Items.Add(CreateMenuItem(header: "Resize Selected Point(s) to...".Translate(6808), command: ViewModel.ResizeCommand, commandParameter: null));
            }

            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(CreateMenuItem(header: "Edit Screen...".Translate(4819), command: ViewModel.EditScreenCommand, commandParameter: ViewModel.ScreenTree.SelectedScreen));

            if (selectedIcon is not null)
            {
                if (selectedIcon is FloorplanNavigationIconViewModel navigationIcon)
                {
                    contextMenu.Items.Add(CreateMenuItem(header: "Navigate".Translate(1233), command: ViewModel.NavigateCommand, commandParameter: navigationIcon.NavigationScreenKey));
                }

                contextMenu.Items.Add(CreateMenuItem(header: "Properties...".Translate(6374), command: ViewModel.EditIconCommand, commandParameter: selectedIcon));
            }

            // When the first selected element has FillOpacity set, opening the menu stores it as
            // the view model's SelectedElement. The menu then offers linking it to an operation
            // for the selected screen.
            if (selected.Count > 0 && selected[index: 0] is not null && selected[index: 0].FillOpacity)
            {
                ViewModel.SelectedElement = selected[index: 0];
                contextMenu.Items.Add(CreateMenuItem(header: MLStrings.LinkToOperation, command: ViewModel.LinkSmokeControlZoneToOperatonCommand, commandParameter: ViewModel.ScreenTree.SelectedScreen));
            }
        }
    }
}
