/*
 * Wraps a drawing host control (`Host`, a `DrawControlWpf`) so that its tools, styling and editing
 * actions can be bound as dependency properties and commands. Style values go to the host when
 * they change, but only after the host reports it is created. `LoadHost` applies all of them again
 * once the control is both loaded and visible. The nested `IconCollection` keeps a two-way map
 * between host icons and the items of `IconsSource`, and host icon events are turned back into
 * bound commands keyed by those items. Saving first matches smoke-control zone records in the data
 * store against the filled elements on the drawing. Flags set around deletes, removals and
 * undo/redo let host callbacks tell changes the control started itself from other changes.
 */
namespace Matrix.ConfigurationTool {
    using Honeywell.Ldc.Ui;
    using Matrix.Common;
    using Matrix.ConfigurationTool.ViewModels;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// This is the FloorPlanControl
    /// </summary>
    partial class FloorplanControl : UserControl {
        /// <summary>
        /// Wires commands, host events and helpers. `InitializeComponent` runs first because
        /// everything after it uses `Host`: the context menu manager and the event subscriptions
        /// both attach to it.
        /// </summary>
        public FloorplanControl() {
            InitializeComponent();

            this.Icons = new IconCollection(this);
            this.Clipboard = new FloorplanControlClipboard(this);
            new ContextMenuManager(this).Load();

            this.ClearDrawingElementsCommand = new DelegateCommand(this.ClearDrawingElements);
            this.SaveDrawingCommand = new DelegateCommand<string>(this.SaveDrawing);
            this.AddImageCommand = new DelegateCommand<string>(this.AddImage);
            this.PostInitializeCommand = new DelegateCommand(this.PostInitialize);

            // Cut and Copy are enabled only while the created host has at least one selected
            // element. A host that is not yet created counts as zero selected.
            this.CutCommand = new DelegateCommand(this.Cut, () => (CreatedHost?.SelectedElementCount ?? 0) != 0);
            this.CopyCommand = new DelegateCommand(this.Copy, () => (CreatedHost?.SelectedElementCount ?? 0) != 0);
            this.PasteCommand = new DelegateCommand(this.Paste, this.CanPaste);
            this.SelectCommand = new DelegateCommand<SelectedType>(this.Select);
            // Undo and Redo ask the host directly and report false before it is created. The
            // host's `UndoRedoChange` event and `UpdateCanUndoRedo` make WPF query these checks
            // again.
            this.UndoCommand = new DelegateCommand(this.Undo, () => CreatedHost?.CanUndo() == true);
            this.RedoCommand = new DelegateCommand(this.Redo, () => CreatedHost?.CanRedo() == true);
            this.UpdateCanUndoRedoCommand = new DelegateCommand(this.UpdateCanUndoRedo);
            this.DeleteSelectedCommand = new DelegateCommand(this.DeleteSelected);
            this.ZoomInCommand = new DelegateCommand(() => CreatedHost?.ZoomIn());
            this.ZoomOutCommand = new DelegateCommand(() => CreatedHost?.ZoomOut());
            this.ZoomFullCommand = new DelegateCommand(() => CreatedHost?.ZoomFull());
            this.ZoomIconCommand = new DelegateCommand<IconZoomEventArgs>(e => this.ZoomIcon(e.DataContext, e.ZoomLevel));
            this.MoveIconCommand = new DelegateCommand<IconMoveEventArgs>(e => this.MoveIcon(e.DataContext, e.Rectangle));
            // Sets the host tool to Select before selecting the icon mapped to the data context.
            // Setting `Host.Tool` directly leaves the `Tool` dependency property unchanged. An
            // unknown data context gives a null icon, so nothing is selected.
            this.SelectIconCommand = new DelegateCommand<object>(e => {
                if (this.CreatedHost != null) {
                    this.CreatedHost.Tool = ToolEnum.Select;
                }
                this.Icons.GetIcon(e)?.Select();
            });
            this.SetSelectIconWidthComand = new DelegateCommand<double>(width => CreatedHost?.SetSelectIconWidth(width));

            // Every arrange and transform command comes from `CreateExecuteActionCommand`, so it
            // does nothing before the host is created and its enablement follows
            // `CanUseToolAction`.
            this.GroupCommand = this.CreateExecuteActionCommand(ToolActionEnum.GroupElements);
            this.UngroupCommand = this.CreateExecuteActionCommand(ToolActionEnum.UngroupElement);
            this.MoveBackCommand = this.CreateExecuteActionCommand(ToolActionEnum.ElementToBack);
            this.MoveFrontCommand = this.CreateExecuteActionCommand(ToolActionEnum.ElementToFront);
            this.MoveForwardCommand = this.CreateExecuteActionCommand(ToolActionEnum.ElementForward);
            this.RotateRightCommand = this.CreateExecuteActionCommand(ToolActionEnum.RotateElementRight);
            this.FlipHorizontalCommand = this.CreateExecuteActionCommand(ToolActionEnum.FlipElementHorizontal);
            this.FlipVerticalCommand = this.CreateExecuteActionCommand(ToolActionEnum.FlipElementVertical);

            // Both events lead to `LoadHost`, which returns unless the control is loaded and
            // visible at the same time. Whichever event completes that pair does the work.
            this.Loaded += this.OnLoad;
            this.IsVisibleChanged += this.OnVisibilityChanged;
            this.Host.SelectionChange += this.OnHostSelectionChange;
            this.Host.UndoRedoChange += (sender, e) => this.UpdateCanUndoRedo();
            this.Host.IconDelete += this.OnHostIconDelete;
            this.Host.IconCreate += this.OnHostIconCreate;
            this.Host.IconUpdate += this.OnHostIconUpdate;
            this.Host.IconRestore += this.OnHostIconRestore;
            this.Host.MouseLeftButtonDoubleClick += this.OnHostMouseLeftButtonDoubleClick;
        }

        /// <summary>
        /// View model whose data store `SaveDrawing` reads and writes. It must be set before
        /// `SaveDrawingCommand` runs, because `SaveDrawing` uses it and its selected screen
        /// directly.
        /// </summary>
        public ConfigurationToolWindowViewModel Screens { get; set; }

        /// <summary>
        /// True while `RemoveElement` runs. `OnHostIconDelete` then returns at once, so icons
        /// removed by the icon collection raise no deleted command and don't touch the clipboard.
        /// </summary>
        private bool IsRemoving { get; set; }
        /// <summary>
        /// True while this control deletes through the host. A nested `DeleteElement` call returns
        /// without deleting while it is set.
        /// </summary>
        private bool IsDeleting { get; set; }
        /// <summary>
        /// True during `Undo` and `Redo`. `OnHostIconDelete` adds it into `IsDeleting` while the
        /// deleted command runs.
        /// </summary>
        private bool IsUndoingRedoing { get; set; }
        /// <summary>
        /// While true, `SetElementProperty` stops style property changes from reaching the host.
        /// </summary>
        private bool IsUpdatingSelection { get; set; }

        private IconCollection Icons { get; }
        private FloorplanControlClipboard Clipboard { get; }

        /// <summary>
        /// Returns `Host` only once the host reports `IsCreated`, and null before that. Calls made
        /// through it with `?.` do nothing until the host exists, and counts read through it become
        /// zero.
        /// </summary>
        private DrawControlWpf CreatedHost =>
           Host?.IsCreated == true
              ? Host
              : null;

        /// <summary>
        /// Walks the host selection by index, fetching elements one at a time. The count is read
        /// again on every loop check. Callers that change the selection while walking it copy the
        /// sequence to a list first, as `DeselectAll` does.
        /// </summary>
        public IEnumerable<Element> SelectedElements {
            get {
                for (uint i = 0; i < (CreatedHost?.SelectedElementCount ?? 0); i++) {
                    yield return Host.GetSelectedElement(i);
                }
            }
        }

        /// <summary>
        /// Walks the host's draw elements by index in the same lazy way. The sequence is empty
        /// before the host is created.
        /// </summary>
        public IEnumerable<Element> DrawElements {
            get {
                for (uint i = 0; i < (CreatedHost?.DrawElementCount ?? 0); i++) {
                    yield return Host.GetDrawElement(i);
                }
            }
        }

        /// <summary>
        /// These commands are built once in the constructor and only exposed for binding. The ones
        /// typed as `DelegateCommand` are exposed that way so the control can call
        /// `RaiseCanExecuteChanged` on them.
        /// </summary>
        public ICommand PostInitializeCommand { get; }
        public ICommand SaveDrawingCommand { get; }
        public ICommand ZoomInCommand { get; }
        public ICommand ZoomOutCommand { get; }
        public ICommand ZoomFullCommand { get; }
        public ICommand ZoomIconCommand { get; }
        public ICommand MoveIconCommand { get; }
        public ICommand SelectCommand { get; }
        public ICommand SelectIconCommand { get; }
        public ICommand AddImageCommand { get; }
        public ICommand ClearDrawingElementsCommand { get; }
        public DelegateCommand GroupCommand { get; }
        public DelegateCommand UngroupCommand { get; }
        public DelegateCommand MoveBackCommand { get; }
        public DelegateCommand MoveFrontCommand { get; }
        public DelegateCommand MoveForwardCommand { get; }
        public DelegateCommand RotateRightCommand { get; }
        public DelegateCommand FlipVerticalCommand { get; }
        public DelegateCommand FlipHorizontalCommand { get; }
        public DelegateCommand CutCommand { get; }
        public DelegateCommand CopyCommand { get; }
        public DelegateCommand PasteCommand { get; }
        public DelegateCommand UndoCommand { get; }
        public DelegateCommand RedoCommand { get; }
        public DelegateCommand DeleteSelectedCommand { get; }
        public DelegateCommand<double> SetSelectIconWidthComand { get; }

        /// <summary>
        /// Lets bound code make WPF check undo and redo enablement again.
        /// </summary>
        public ICommand UpdateCanUndoRedoCommand { get; }

        /// <summary>
        /// Source string for the host background, two-way by default. Changes are applied in
        /// `OnBackgroundSourceChanged`.
        /// </summary>
        public string BackgroundSource {
            get => (string)this.GetValue(BackgroundSourceProperty);
            set => this.SetValue(BackgroundSourceProperty, value);
        }

        public static readonly DependencyProperty BackgroundSourceProperty = DependencyProperty.Register(
            nameof(BackgroundSource),
            typeof(string),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnBackgroundSourceChanged));

        /// <summary>
        /// Clears the host background, then builds a new one from a non-empty value. A null or
        /// empty value only clears it.
        /// </summary>
        private static void OnBackgroundSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var floorplanControl = (FloorplanControl)d;
            var newValue = e.NewValue?.ToString();
            floorplanControl.CreatedHost?.ClearBackground();

            // Before the host is created nothing is reset; LoadHost applies the source once the
            // host is available.
            if (!string.IsNullOrEmpty(newValue) && floorplanControl.CreatedHost != null && floorplanControl.CreatedHost.CreateBackground(newValue) == null) {
                // The host returned null from `CreateBackground`, so the property is reset to
                // null. This runs the callback again with null, which clears the background once
                // more and skips creation.
                floorplanControl.BackgroundSource = null;
            }
        }

        public string FontName {
            get => this.GetValue(FontNameProperty) as string;
            set => this.SetValue(FontNameProperty, value);
        }

        public static readonly DependencyProperty FontNameProperty = DependencyProperty.Register(
            nameof(FontName),
            typeof(string),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnFontNameChanged));

        /// <summary>
        /// Every styling property uses the same pattern: the change callback passes the new value
        /// and a setter to `SetElementProperty`, which applies it to the host.
        /// </summary>
        private static void OnFontNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, string val) => f.AreaFontName = val);
        }

        /// <summary>
        /// Reads the stored value as a nullable double and falls back to 0 when it isn't one.
        /// </summary>
        public double FontHeight {
            get => this.GetValue(FontHeightProperty) as double? ?? 0;
            set => this.SetValue(FontHeightProperty, value);
        }

        public static readonly DependencyProperty FontHeightProperty = DependencyProperty.Register(
            nameof(FontHeight),
            typeof(double),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                default(double),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnFontHeightChanged));

        private static void OnFontHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, double val) => f.AreaFontHeight = val);
        }

        /// <summary>
        /// Colors are stored as WPF `Color` values and converted with `ToWin32` before they reach
        /// the host.
        /// </summary>
        public Color BackgroundColor {
            get => (Color)this.GetValue(BackgroundColorProperty);
            set => this.SetValue(BackgroundColorProperty, value);
        }

        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register(
            nameof(BackgroundColor),
            typeof(Color),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                default(Color),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnBackgroundColorChanged));

        private static void OnBackgroundColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, Color val) => f.BackgroundColor = val.ToWin32());
        }

        public Color ForegroundColor {
            get => (Color)this.GetValue(ForegroundColorProperty);
            set => this.SetValue(ForegroundColorProperty, value);
        }

        public static readonly DependencyProperty ForegroundColorProperty = DependencyProperty.Register(
            nameof(ForegroundColor),
            typeof(Color),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                default(Color),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnForegroundColorChanged));

        /// <summary>
        /// Besides sending the foreground color to the host, copies it into `LineColor`. That
        /// change runs `OnLineColorChanged`, so the host's line color follows the foreground color
        /// too.
        /// </summary>
        private static void OnForegroundColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var floorplanControl = (FloorplanControl)d;
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, Color val) => f.ForegroundColor = val.ToWin32());
            floorplanControl.LineColor = (Color)e.NewValue;
        }

        public bool IsFontBold {
            get => this.GetValue(IsFontBoldProperty) as bool? == true;
            set => this.SetValue(IsFontBoldProperty, value);
        }

        public static readonly DependencyProperty IsFontBoldProperty = DependencyProperty.Register(
            nameof(IsFontBold),
            typeof(bool),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnIsFontBoldChanged));

        private static void OnIsFontBoldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, bool val) => f.FontBold = val);
        }

        public bool IsFontItalicized {
            get => this.GetValue(IsFontItalicizedProperty) as bool? == true;
            set => this.SetValue(IsFontItalicizedProperty, value);
        }

        public static readonly DependencyProperty IsFontItalicizedProperty = DependencyProperty.Register(
            nameof(IsFontItalicized),
            typeof(bool),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnIsFontItalicizedChanged));

        private static void OnIsFontItalicizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, bool val) => f.FontItalic = val);
        }

        public bool IsFontUnderlined {
            get => this.GetValue(IsFontUnderlinedProperty) as bool? == true;
            set => this.SetValue(IsFontUnderlinedProperty, value);
        }

        public static readonly DependencyProperty IsFontUnderlinedProperty = DependencyProperty.Register(
            nameof(IsFontUnderlined),
            typeof(bool),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnIsFontUnderlinedChanged));

        private static void OnIsFontUnderlinedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, bool val) => f.FontUnderline = val);
        }

        /// <summary>
        /// The change callback passes the double straight to the host. `LoadHost` instead casts it
        /// to uint, which truncates it: 2.7 becomes 2.
        /// </summary>
        public double LineWidth {
            get => (double)(this.GetValue(LineWidthProperty) as double? ?? 0);
            set => this.SetValue(LineWidthProperty, value);
        }

        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            nameof(LineWidth),
            typeof(double),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                default(double),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnLineWidthChanged));

        private static void OnLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, double val) => f.LineWidth = val);
        }

        /// <summary>
        /// Falls back to Solid, the registered default, when the stored value isn't a
        /// `LineStyleEnum`.
        /// </summary>
        public LineStyleEnum LineStyle {
            get => this.GetValue(LineStyleProperty) as LineStyleEnum? ?? LineStyleEnum.Solid;
            set => this.SetValue(LineStyleProperty, value);
        }

        public static readonly DependencyProperty LineStyleProperty = DependencyProperty.Register(
            nameof(LineStyle),
            typeof(Honeywell.Ldc.Ui.LineStyleEnum),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                LineStyleEnum.Solid,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnLineStyleChanged));

        private static void OnLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, LineStyleEnum val) => f.LineStyle = val);
        }

        public HatchStyleEnum HatchStyle {
            get => this.GetValue(HatchStyleProperty) as HatchStyleEnum? ?? HatchStyleEnum.None;
            set => this.SetValue(HatchStyleProperty, value);
        }

        public static readonly DependencyProperty HatchStyleProperty = DependencyProperty.Register(
            nameof(HatchStyle),
            typeof(HatchStyleEnum),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                Honeywell.Ldc.Ui.HatchStyleEnum.None,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnHatchStyleChanged));

        private static void OnHatchStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, HatchStyleEnum val) => f.HatchStyle = val);
        }

        /// <summary>
        /// A plain property, not a dependency property. It raises no change callback and is never
        /// sent to the host.
        /// </summary>
        public int ObjectId { get; set; }

        public Color LineColor {
            get => (Color)this.GetValue(LineColorProperty);
            set => this.SetValue(LineColorProperty, value);
        }

        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            nameof(LineColor),
            typeof(Color),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                default(Color),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnLineColorChanged));

        private static void OnLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, Color val) => f.LineColor = val.ToWin32());
        }

        public bool FillOpacity {
            get => this.GetValue(FillOpacityProperty) as bool? == true;
            set => this.SetValue(FillOpacityProperty, value);
        }

        public static readonly DependencyProperty FillOpacityProperty = DependencyProperty.Register(
            nameof(FillOpacity),
            typeof(bool),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnFillOpacityChanged));

        private static void OnFillOpacityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, bool val) => f.FillOpacity = val);
        }

        public Color FillColor {
            get => (Color)this.GetValue(FillColorProperty);
            set => this.SetValue(FillColorProperty, value);
        }

        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register(
            nameof(FillColor),
            typeof(Color),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                default(Color),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnFillColorChanged));

        private static void OnFillColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, Color val) => f.FillColor = val.ToWin32());
        }

        /// <summary>
        /// This bool decides the host fill style. `OnFillStyleChanged` maps true to Solid and false
        /// to None.
        /// </summary>
        public bool IsFillEnabled {
            get => this.GetValue(IsFillEnabledProperty) as bool? == true;
            set => this.SetValue(IsFillEnabledProperty, value);
        }

        public static readonly DependencyProperty IsFillEnabledProperty = DependencyProperty.Register(
            nameof(IsFillEnabled),
            typeof(bool),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnFillStyleChanged));

        private static void OnFillStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, bool val) => f.FillStyle = val ? FillStyleEnum.Solid : FillStyleEnum.None);
        }

        /// <summary>
        /// Active drawing tool. `OnToolChanged` sends it to the host and updates the `Has*` flags
        /// that say which property editors apply.
        /// </summary>
        public ToolEnum Tool {
            get => this.GetValue(ToolProperty) as ToolEnum? ?? ToolEnum.None;
            set => this.SetValue(ToolProperty, value);
        }

        public static readonly DependencyProperty ToolProperty = DependencyProperty.Register(
            nameof(Tool),
            typeof(ToolEnum),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                ToolEnum.None,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnToolChanged));

        /// <summary>
        /// Sets the host tool only when the host is created; `LoadHost` applies it later otherwise.
        /// The switch then sets the `Has*` read-only flags. None, and any tool value the switch
        /// doesn't list, leaves every flag as it was.
        /// </summary>
        private static void OnToolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var floorplanControl = (FloorplanControl)d;

            if (floorplanControl.CreatedHost != null) {
                floorplanControl.Host.Tool = (ToolEnum)e.NewValue;
            }

            switch ((ToolEnum)e.NewValue) {
                case ToolEnum.None:
                    break;

                case ToolEnum.Select:
                    // Selected elements can be dragged or resized
                    floorplanControl.HasLineStyle = false;
                    floorplanControl.HasTextProperties = false;
                    floorplanControl.HasFillColor = false;
                    floorplanControl.HasLineColor = false;
                    break;

                case ToolEnum.Line:
                    // A click and drag creates a line element.
                    floorplanControl.HasLineStyle = true;
                    floorplanControl.HasTextProperties = false;
                    floorplanControl.HasFillColor = false;
                    floorplanControl.HasLineColor = true;
                    floorplanControl.HasActionProperties = false;
                    break;

                case ToolEnum.Polyline:
                case ToolEnum.Arc:
                case ToolEnum.Rectangle:
                case ToolEnum.Circle:
                case ToolEnum.Ellipse:
                case ToolEnum.RoundRectangle:
                    // A click and drag creates an element
                    floorplanControl.HasLineStyle = true;
                    floorplanControl.HasTextProperties = false;
                    floorplanControl.HasFillColor = true;
                    floorplanControl.HasLineColor = true;
                    floorplanControl.HasActionProperties = false;
                    break;

                // Text gets text, fill and line color settings but no line style.
                case ToolEnum.Text:
                    floorplanControl.HasLineStyle = false;
                    floorplanControl.HasTextProperties = true;
                    floorplanControl.HasFillColor = true;
                    floorplanControl.HasLineColor = true;
                    floorplanControl.HasActionProperties = false;
                    break;
            }
        }

        public bool IsGridEnabled {
            get => this.GetValue(IsGridEnabledProperty) as bool? == true;
            set => this.SetValue(IsGridEnabledProperty, value);
        }

        public static readonly DependencyProperty IsGridEnabledProperty = DependencyProperty.Register(
            nameof(IsGridEnabled),
            typeof(bool),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnIsGridEnabledChanged));

        private static void OnIsGridEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SetElementProperty(d, e.NewValue, (DrawControlWpf f, bool val) => f.Grid = val);
        }

        /// <summary>
        /// Replacing the proxy makes the icon collection rebuild its binding. A null proxy means no
        /// binding, and then no icons are created.
        /// </summary>
        public IIconDataContextProxy IconDataContextProxy {
            get => this.GetValue(IconDataContextProxyProperty) as IIconDataContextProxy;
            set => this.SetValue(IconDataContextProxyProperty, value);
        }

        public static readonly DependencyProperty IconDataContextProxyProperty = DependencyProperty.Register(
            nameof(IconDataContextProxy),
            typeof(IIconDataContextProxy),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                null,
                OnIconDataContextProxyChanged));

        private static void OnIconDataContextProxyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var floorplanControl = (FloorplanControl)d;
            floorplanControl.Icons.UpdateIconDataContextProxy();
        }

        /// <summary>
        /// Replacing the source moves the collection-change subscription to the new collection and
        /// rebuilds all icons.
        /// </summary>
        public IEnumerable IconsSource {
            get => this.GetValue(IconsSourceProperty) as IEnumerable;
            set => this.SetValue(IconsSourceProperty, value);
        }

        public static readonly DependencyProperty IconsSourceProperty = DependencyProperty.Register(
            nameof(IconsSource),
            typeof(IEnumerable),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                null,
                OnIconsSourceChanged));

        private static void OnIconsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var floorplanControl = (FloorplanControl)d;
            floorplanControl.Icons.UpdateIconSource();
        }

        /// <summary>
        /// Summarizes which kinds of elements are selected. Only `UpdateSelectedTypes` sets it,
        /// through the private key.
        /// </summary>
        public SelectedType SelectedTypes {
            get => this.GetValue(SelectedTypesProperty) as SelectedType? ?? SelectedType.None;
            private set => this.SetValue(SelectedTypesPropertyKey, value);
        }

        private static readonly DependencyPropertyKey SelectedTypesPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(SelectedTypes),
            typeof(SelectedType),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                SelectedType.None));

        public static readonly DependencyProperty SelectedTypesProperty = SelectedTypesPropertyKey.DependencyProperty;

        /// <summary>
        /// Defaults to an empty sequence, so the default value selects nothing.
        /// </summary>
        public IEnumerable SelectedIcons {
            get => (IEnumerable)this.GetValue(SelectedIconsProperty);
            set => this.SetValue(SelectedIconsProperty, value);
        }

        public static readonly DependencyProperty SelectedIconsProperty = DependencyProperty.Register(
            nameof(SelectedIcons),
            typeof(IEnumerable),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(
                Enumerable.Empty<object>(),
                OnSelectedIconsChanged));

        /// <summary>
        /// Ignores values that aren't an `IEnumerable`, including null. Otherwise calls
        /// `Select(true)` on the icon of each listed data context and skips data contexts that have
        /// no icon. Icons already selected are not deselected here.
        /// </summary>
        private static void OnSelectedIconsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (!(e.NewValue is IEnumerable selectedIcons)) {
                return;
            }

            var floorplanControl = (FloorplanControl)d;
            selectedIcons.Cast<object>().ForEach((object iconDataContext) => {
                floorplanControl.GetIcon(iconDataContext)?.Select(true);
            });
        }

        /// <summary>
        /// These `Has*` flags are registered read-only. Only this control can set them, through the
        /// private key, while the public field lets bindings read them.
        /// </summary>
        public bool HasTextProperties {
            get => this.GetValue(HasTextPropertiesProperty) as bool? == true;
            private set => this.SetValue(HasTextPropertiesPropertyKey, value);
        }

        private static readonly DependencyPropertyKey HasTextPropertiesPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(HasTextProperties),
            typeof(bool),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HasTextPropertiesProperty = HasTextPropertiesPropertyKey.DependencyProperty;

        public bool HasActionProperties {
            get => this.GetValue(HasActionPropertiesProperty) as bool? == true;
            private set => this.SetValue(HasActionPropertiesPropertyKey, value);
        }

        private static readonly DependencyPropertyKey HasActionPropertiesPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(HasActionProperties),
            typeof(bool),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HasActionPropertiesProperty = HasActionPropertiesPropertyKey.DependencyProperty;

        public bool HasLineStyle {
            get => this.GetValue(HasLineStyleProperty) as bool? == true;
            private set => this.SetValue(HasLineStylePropertyKey, value);
        }

        private static readonly DependencyPropertyKey HasLineStylePropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(HasLineStyle),
            typeof(bool),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HasLineStyleProperty = HasLineStylePropertyKey.DependencyProperty;

        public bool HasHatchStyle {
            get => this.GetValue(HasHatchStyleProperty) as bool? == true;
            private set => this.SetValue(HasHatchStylePropertyKey, value);
        }

        private static readonly DependencyPropertyKey HasHatchStylePropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(HasHatchStyle),
            typeof(bool),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HasHatchStyleProperty = HasHatchStylePropertyKey.DependencyProperty;

        public bool HasLineColor {
            get => this.GetValue(HasLineColorProperty) as bool? == true;
            private set => this.SetValue(HasLineColorPropertyKey, value);
        }

        private static readonly DependencyPropertyKey HasLineColorPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(HasLineColor),
            typeof(bool),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HasLineColorProperty = HasLineColorPropertyKey.DependencyProperty;

        public bool HasFillColor {
            get => this.GetValue(HasFillColorProperty) as bool? == true;
            private set => this.SetValue(HasFillColorPropertyKey, value);
        }

        private static readonly DependencyPropertyKey HasFillColorPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(HasFillColor),
            typeof(bool),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HasFillColorProperty = HasFillColorPropertyKey.DependencyProperty;

        /// <summary>
        /// Uses `ICancelCommand` because its result matters: `OnHostIconCreate` cancels the host's
        /// icon creation when `Execute` returns false.
        /// </summary>
        public ICancelCommand IconCreatedCommand {
            get => (ICancelCommand)this.GetValue(IconCreatedCommandProperty);
            set => this.SetValue(IconCreatedCommandProperty, value);
        }

        public static readonly DependencyProperty IconCreatedCommandProperty = DependencyProperty.Register(
            nameof(IconCreatedCommand),
            typeof(ICancelCommand),
            typeof(FloorplanControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Receives an `IconMoveParameters` holding the data context and the icon's new rectangle.
        /// It runs both when the host updates an icon and when a loaded icon has a permanent id.
        /// </summary>
        public ICommand IconMovedCommand {
            get => (ICommand)this.GetValue(IconMovedCommandProperty);
            set => this.SetValue(IconMovedCommandProperty, value);
        }

        public static readonly DependencyProperty IconMovedCommandProperty = DependencyProperty.Register(
            nameof(IconMovedCommand),
            typeof(ICommand),
            typeof(FloorplanControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Runs with the deleted icon's data context, after the data context has been serialized
        /// into the icon's `UserData`.
        /// </summary>
        public ICommand IconDeletedCommand {
            get => (ICommand)this.GetValue(IconDeletedCommandProperty);
            set => this.SetValue(IconDeletedCommandProperty, value);
        }

        public static readonly DependencyProperty IconDeletedCommandProperty = DependencyProperty.Register(
            nameof(IconDeletedCommand),
            typeof(ICommand),
            typeof(FloorplanControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Same cancel rule as `IconCreatedCommand`, applied to icons the host restores.
        /// </summary>
        public ICancelCommand IconRestoredCommand {
            get => (ICancelCommand)this.GetValue(IconRestoredCommandProperty);
            set => this.SetValue(IconRestoredCommandProperty, value);
        }

        public static readonly DependencyProperty IconRestoredCommandProperty = DependencyProperty.Register(
            nameof(IconRestoredCommand),
            typeof(ICancelCommand),
            typeof(FloorplanControl),
            new PropertyMetadata(null));

        public ICommand IconsCutCommand {
            get => (ICommand)this.GetValue(IconsCutCommandProperty);
            set => this.SetValue(IconsCutCommandProperty, value);
        }

        public static readonly DependencyProperty IconsCutCommandProperty = DependencyProperty.Register(
            nameof(IconsCutCommand),
            typeof(ICommand),
            typeof(FloorplanControl),
            new PropertyMetadata(null));

        public ICommand IconsCopiedCommand {
            get => (ICommand)this.GetValue(IconsCopiedCommandProperty);
            set => this.SetValue(IconsCopiedCommandProperty, value);
        }

        public static readonly DependencyProperty IconsCopiedCommandProperty = DependencyProperty.Register(
            nameof(IconsCopiedCommand),
            typeof(ICommand),
            typeof(FloorplanControl),
            new PropertyMetadata(null));

        public ICommand IconsPastedCommand {
            get => (ICommand)this.GetValue(IconsPastedCommandProperty);
            set => this.SetValue(IconsPastedCommandProperty, value);
        }

        public static readonly DependencyProperty IconsPastedCommandProperty = DependencyProperty.Register(
            nameof(IconsPastedCommand),
            typeof(ICommand),
            typeof(FloorplanControl),
            new PropertyMetadata(null));

        public ICommand IconSelectedCommand {
            get => (ICommand)this.GetValue(IconSelectedCommandProperty);
            set => this.SetValue(IconSelectedCommandProperty, value);
        }

        public static readonly DependencyProperty IconSelectedCommandProperty = DependencyProperty.Register(
            nameof(IconSelectedCommand),
            typeof(ICommand),
            typeof(FloorplanControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Runs with the data context of a double-clicked icon. The data context is null when the
        /// icon id isn't in the map.
        /// </summary>
        public ICommand IconDoubleClickedCommand {
            get => (ICommand)this.GetValue(IconDoubleClickedCommandProperty);
            set => this.SetValue(IconDoubleClickedCommandProperty, value);
        }

        public static readonly DependencyProperty IconDoubleClickedCommandProperty = DependencyProperty.Register(
            nameof(IconDoubleClickedCommand),
            typeof(ICommand),
            typeof(FloorplanControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Both lookups go through the icon collection's map and return null for icons or data
        /// contexts that aren't registered.
        /// </summary>
        public object GetIconDataContext(Icon icon) => this.Icons.GetIconDataContext(icon);

        public Icon GetIcon(object dataContext) => this.Icons.GetIcon(dataContext);

        private object GetElementDataContext(Element element) => this.Icons.GetIconDataContext(element);

        /// <summary>
        /// Does nothing before the host is created.
        /// </summary>
        public void AddElement(Element element) {
            this.CreatedHost?.AddElement(element);
        }

        /// <summary>
        /// Returns at once while another deletion is in progress, so host callbacks that lead back
        /// here cannot start a nested delete. The flag stays set during the host call so those
        /// callbacks can see it.
        /// </summary>
        public void DeleteElement(Element element) {
            if (this.IsDeleting) {
                return;
            }
            this.IsDeleting = true;
            this.CreatedHost?.DeleteElement(element);
            this.IsDeleting = false;
        }

        /// <summary>
        /// Deletes with `IsRemoving` set, so `OnHostIconDelete` ignores the host's callback. If a
        /// deletion is already in progress, `DeleteElement` returns and nothing is removed.
        /// </summary>
        public void RemoveElement(Element element) {
            this.IsRemoving = true;
            this.DeleteElement(element);
            this.IsRemoving = false;
        }

        /// <summary>
        /// Both `CreateIcon` overloads return null before the host is created.
        /// </summary>
        public Icon CreateIcon(string caption, string imagePath) => this.CreatedHost?.CreateIcon(caption, imagePath);

        /// <summary>
        /// This function creates an icon.
        /// </summary>
        public Icon CreateIcon(string caption, string imagePath, double x, double y, double width, double height) => this.CreatedHost?.CreateIcon(caption, imagePath, x, y, width, height);

        /// <summary>
        /// Scans every host element in order and returns the first icon with the given id. Returns
        /// null when none matches or the host isn't created.
        /// </summary>
        public Icon GetIconById(int id) {
            for (uint i = 0; i < (CreatedHost?.ElementCount ?? 0); i++) {
                var element = this.Host.GetElement(i);

                if (element.IsIcon && element.Id == id) {
                    return (Icon)element;
                }
            }

            return null;
        }

        /// <summary>
        /// Paste is possible only while the clipboard holds items. Cut, copy, paste and icon
        /// deletion all make WPF check this again.
        /// </summary>
        public bool CanPaste() => this.Clipboard.HasItems;

        /// <summary>
        /// Makes the selected screen's smoke-control zone records match the drawing, then saves the
        /// drawing. If the screen is in the screen list, filled elements keep their zone and update
        /// its color and pattern, and zones with no filled element are deleted. Otherwise every
        /// zone of that screen is deleted. Devices of a deleted zone get `ZoneID` -1 first.
        /// </summary>
        private void SaveDrawing(string filePath) {
            var ObjectIDs = new List<int>();
            if (Screens.DataStore.MatrixDb.GetScreenList().Any(x => x.ScreenKey == Screens.ScreenTree.SelectedScreen.Id)) {
                for (uint i = 0; i < (CreatedHost?.ElementCount ?? 0); i++) {
                    var element = Host.GetElement(i);
                    if (element != null && element.FillOpacity) {
                        // Looks up the zone record for this element's object id on the selected
                        // screen. Only a record with a positive `ZoneID` counts as matched.
                        var zone = Screens.DataStore.MatrixDb.SmokeControlZoneGetList().Where(x => x.ObjectID == element.ObjectId && x.ScreenID == Screens.ScreenTree.SelectedScreen.Id).FirstOrDefault();
                        if (zone.ZoneID > 0) {
                            ObjectIDs.Add(element.ObjectId);
                            // The record is written only when the element's fill color or hatch
                            // style differs from it, so unchanged zones cause no write.
                            if (zone.Color != element.FillColor || zone.Pattern != (int)element.HatchStyle) {
                                zone.Color = element.FillColor;
                                zone.Pattern = (int)element.HatchStyle;
                                Screens.DataStore.MatrixDb.WriteSmokeControlZone(ref zone);
                            }
                        }
                    }
                }
                // The cleanup runs only when fewer zones matched than the screen has. Example: the
                // screen has zones for objects 5, 7 and 9, and filled elements 5 and 9 are drawn.
                // `ObjectIDs` is then [5, 9], 2 < 3, so the zone for 7 is deleted and its devices
                // get `ZoneID` -1.
                if (ObjectIDs.Count() < Screens.DataStore.MatrixDb.SmokeControlZoneGetList().Where(x => x.ScreenID == Screens.ScreenTree.SelectedScreen.Id).Count()) {
                    foreach (var zone in Screens.DataStore.MatrixDb.SmokeControlZoneGetList().Where(x => x.ScreenID == Screens.ScreenTree.SelectedScreen.Id && !x.ObjectID.In(ObjectIDs.ToArray()))) {
                        // Devices are detached before their zone is deleted, so no device still
                        // refers to the deleted `ZoneID`.
                        Screens.DataStore.MatrixDb.SmokeControlDeviceGetList().Where(x => x.ZoneID == zone.ZoneID).ForEach(x => UpdateZoneID(x));
                        DeleteZone(zone);
                    }
                }
            }
            else {
                // The selected screen isn't in the screen list, so every zone record for that
                // screen id is deleted, with its devices detached first.
                foreach (var zone in Screens.DataStore.MatrixDb.SmokeControlZoneGetList().Where(x => x.ScreenID == Screens.ScreenTree.SelectedScreen.Id)) {
                    Screens.DataStore.MatrixDb.SmokeControlDeviceGetList().Where(x => x.ZoneID == zone.ZoneID).ForEach(x => UpdateZoneID(x));
                    DeleteZone(zone);
                }
            }
            // The save runs after the data store changes. Before the host is created the records
            // are still updated, but no file is written.
            this.CreatedHost?.Save(filePath);

        }

        /// <summary>
        /// Looks the zone up again by `ZoneID` and deletes the record from that lookup, passed by
        /// ref as the delete call requires.
        /// </summary>
        private void DeleteZone(DbSmokeControlZone smokeControlZone) {
            var zone = Screens.DataStore.MatrixDb.SmokeControlZoneGetList().Where(x => x.ZoneID == smokeControlZone.ZoneID).FirstOrDefault();
            Screens.DataStore.MatrixDb.SmokeControlZoneDelete(ref zone);
        }

        /// <summary>
        /// Marks the device with `ZoneID` -1 and writes it back to the data store.
        /// </summary>
        private void UpdateZoneID(DbSmokeControlDevice smokeControlDevice) {
            smokeControlDevice.ZoneID = -1;
            Screens.DataStore.MatrixDb.WriteSmokeControlDevice(ref smokeControlDevice);
        }

        /// <summary>
        /// Copies the draw elements to a list before removing any, because the lazy enumerator
        /// reads the host count again while removal changes it. Before creation the list is empty
        /// and `Host` is never called.
        /// </summary>
        private void ClearDrawingElements() {
            this.DrawElements.ToList().ForEach(e => this.Host.RemoveElement(e));
        }

        /// <summary>
        /// `IsUndoingRedoing` stays set while the host redoes, so icon deletions it causes are
        /// treated as deletions in progress by `OnHostIconDelete`. `Undo` below does the same.
        /// </summary>
        private void Redo() {
            this.IsUndoingRedoing = true;

            if (this.CreatedHost?.CanRedo() == true) {
                this.CreatedHost?.Redo();
            }

            this.IsUndoingRedoing = false;
        }

        private void Undo() {
            this.IsUndoingRedoing = true;

            if (this.CreatedHost?.CanUndo() == true) {
                this.CreatedHost?.Undo();
            }

            this.IsUndoingRedoing = false;
        }

        /// <summary>
        /// After cutting or copying, the clipboard may hold items, so Paste's enablement is checked
        /// again.
        /// </summary>
        private void Cut() {
            this.Clipboard.Cut();

            this.PasteCommand.RaiseCanExecuteChanged();
        }

        private void Copy() {
            this.Clipboard.Copy();

            this.PasteCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Clears the current selection, pastes from the clipboard, then scrolls the host so the
        /// selection is in view. A busy indicator is shown first.
        /// </summary>
        private void Paste() {
            Common.Ui.BusyIndicator.Show();

            this.DeselectAll();
            this.Clipboard.Paste();
            this.CreatedHost?.BringSelectedIntoView();

            this.PasteCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The second argument is true when the path ends in ".draw", ignoring case: "Plan.DRAW"
        /// gives true, "plan.png" gives false. The tool then returns to Select.
        /// </summary>
        private void AddImage(string filePath) {
            this.CreatedHost?.CreateImage(filePath, filePath.EndsWith(".draw", StringComparison.OrdinalIgnoreCase));
            this.Tool = ToolEnum.Select;
        }

        /// <summary>
        /// After the host's own post-initialization, refreshes undo and redo enablement. It then
        /// runs the selection-change handler with null arguments to refresh selection-dependent
        /// state.
        /// </summary>
        private void PostInitialize() {
            this.CreatedHost?.PostInitialize();
            this.UpdateCanUndoRedo();
            this.OnHostSelectionChange(null, null);
        }

        private void UpdateCanUndoRedo() {
            this.RedoCommand.RaiseCanExecuteChanged();
            this.UndoCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Copies the selection to a list before deselecting, because each `Select(false)` changes
        /// the count that `SelectedElements` reads again on every step.
        /// </summary>
        private void DeselectAll() {
            this.SelectedElements.ToList().ForEach(i => i.Select(false));
        }

        /// <summary>
        /// Deletes only when something is selected. `IsDeleting` is set around the host's bulk
        /// delete, so icon-delete callbacks see a deletion in progress and nested `DeleteElement`
        /// calls return at once.
        /// </summary>
        private void DeleteSelected() {
            var selectedCount = this.CreatedHost?.SelectedElementCount ?? 0;

            if (selectedCount > 0) {
                this.IsDeleting = true;
                this.Host.SelectElementDelete();
                this.IsDeleting = false;
            }
        }

        /// <summary>
        /// Zooms the host to the icon, then makes it the only selected element. An unknown data
        /// context does nothing.
        /// </summary>
        private void ZoomIcon(object iconDataContext, double zoomLevel) {
            var icon = this.GetIcon(iconDataContext);

            if (icon != null) {
                this.Host.ZoomIcon(icon, zoomLevel);

                this.DeselectAll();
                icon.Select();
            }
        }

        /// <summary>
        /// Centres the icon on the rectangle's centre and keeps the icon's own size. Example: rect
        /// (100, 50, 40, 20) has its middle at (120, 60), so a 10×10 icon gets Left 115 and Top 55.
        /// </summary>
        private void MoveIcon(object dataContext, Rect rect) {
            var icon = this.GetIcon(dataContext);

            if (icon != null) {
                var middle = new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);

                icon.Left = middle.X - icon.Width / 2;
                icon.Top = middle.Y - icon.Height / 2;
            }
        }

        /// <summary>
        /// ORs one flag per selected element: Icon for icons, DrawingElement for anything else. A
        /// selection of one icon and one line gives Icon | DrawingElement; an empty selection gives
        /// None.
        /// </summary>
        private void UpdateSelectedTypes() {
            var selectedTypes = SelectedType.None;

            // `i` holds the selection count, read once; `j` walks the indexes below it.
            for (uint i = this.Host.SelectedElementCount, j = 0; j < i; j++) {
                if (this.Host.GetSelectedElement(j) is Icon) {
                    selectedTypes |= SelectedType.Icon;
                } else {
                    selectedTypes |= SelectedType.DrawingElement;
                }
            }

            this.SelectedTypes = selectedTypes;
        }

        /// <summary>
        /// The execute action does nothing before the host is created. Enablement depends on the
        /// current selection through `CanUseToolAction`.
        /// </summary>
        private DelegateCommand CreateExecuteActionCommand(ToolActionEnum action) {
            return new DelegateCommand(() => this.CreatedHost?.ExecuteAction(action),
                                       () => this.CanUseToolAction(action));
        }

        /// <summary>
        /// Selection actions are always allowed. Arrange and transform actions need at least one
        /// selected element whose type allows them. Grouping needs more than one such element, and
        /// ungrouping needs a selected group. Any other action is refused. Example: an icon and a
        /// rectangle allow a horizontal flip, because the rectangle allows it, and allow grouping,
        /// because both count.
        /// </summary>
        private bool CanUseToolAction(ToolActionEnum action) {
            switch (action) {
                case ToolActionEnum.SelectAll:
                case ToolActionEnum.SelectDrawingElements:
                case ToolActionEnum.SelectIcons: return true;
                case ToolActionEnum.ElementBigger:
                case ToolActionEnum.ElementToBack:
                case ToolActionEnum.ElementBackward:
                case ToolActionEnum.ElementForward:
                case ToolActionEnum.ElementToFront:
                case ToolActionEnum.RotateElementRight:
                case ToolActionEnum.FlipElementHorizontal:
                case ToolActionEnum.FlipElementVertical: return this.SelectedElements.Any(element => CanUseToolAction(element.Type, action));
                case ToolActionEnum.GroupElements: return this.SelectedElements.Count(element => CanUseToolAction(element.Type, ToolActionEnum.GroupElements)) > 1;
                case ToolActionEnum.UngroupElement: return this.SelectedElements.Any(element => element.Type == ElementTypeEnum.Group);
            }

            return false;
        }

        /// <summary>
        /// Per-type rules. Groups allow every action, and basic shapes allow all but ungrouping.
        /// Icons and images refuse both flips and ungrouping. Any other element type refuses every
        /// action.
        /// </summary>
        private static bool CanUseToolAction(ElementTypeEnum type, ToolActionEnum action) {
            switch (type) {
                case ElementTypeEnum.Group: return true;
                case ElementTypeEnum.Arc:
                case ElementTypeEnum.Circle:
                case ElementTypeEnum.Ellipse:
                case ElementTypeEnum.Line:
                case ElementTypeEnum.Polyline:
                case ElementTypeEnum.Rectangle:
                case ElementTypeEnum.RoundRectangle: return action != ToolActionEnum.UngroupElement;
                case ElementTypeEnum.Icon:
                case ElementTypeEnum.Image: return !action.In(ToolActionEnum.FlipElementHorizontal, ToolActionEnum.FlipElementVertical, ToolActionEnum.UngroupElement);
            }

            return false;
        }

        /// <summary>
        /// Casts the new value to the setter's type and applies it only when the host is created
        /// and no selection update is in progress. Values skipped before creation are applied later
        /// by `LoadHost`.
        /// </summary>
        private static void SetElementProperty<T>(DependencyObject d, object value, Action<DrawControlWpf, T> set) {
            var floorplanControl = (FloorplanControl)d;

            if (!floorplanControl.IsUpdatingSelection && floorplanControl.CreatedHost != null) {
                set(floorplanControl.Host, (T)value);
            }
        }

        /// <summary>
        /// Switches to the Select tool, which also runs `OnToolChanged`. The checks run in this
        /// order: All, then Icon, then DrawingElement, and only the first one present runs a host
        /// action. None runs no action.
        /// </summary>
        private void Select(SelectedType selectedType) {
            this.Tool = ToolEnum.Select;

            if (selectedType.HasFlag(SelectedType.All)) {
                this.CreatedHost?.ExecuteAction(ToolActionEnum.SelectAll);
            } else {
                if (selectedType.HasFlag(SelectedType.Icon)) {
                    this.CreatedHost?.ExecuteAction(ToolActionEnum.SelectIcons);
                } else if (selectedType.HasFlag(SelectedType.DrawingElement)) {
                    this.CreatedHost?.ExecuteAction(ToolActionEnum.SelectDrawingElements);
                }
            }
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e) {
            this.LoadHost();
        }

        private void OnLoad(object sender, EventArgs e) {
            this.LoadHost();
        }

        /// <summary>
        /// Returns unless the control is both loaded and visible. It then sends every styling
        /// property to the host, because change callbacks that arrived before creation were
        /// dropped. Last, it rebuilds the icons and runs the host's post-initialization. This
        /// repeats each time the loaded control becomes visible.
        /// </summary>
        private void LoadHost() {
            if (!this.IsVisible || !this.IsLoaded) {
                return;
            }

            // Unlike `OnBackgroundSourceChanged`, a failed `CreateBackground` here leaves
            // `BackgroundSource` unchanged.
            this.Host.ClearBackground();
            this.Host.CreateBackground(this.BackgroundSource);

            this.Host.AreaFontName = this.FontName;
            this.Host.AreaFontHeight = this.FontHeight;
            this.Host.BackgroundColor = this.BackgroundColor.ToWin32();
            this.Host.ForegroundColor = this.ForegroundColor.ToWin32();
            this.Host.FontBold = this.IsFontBold;
            this.Host.FontItalic = this.IsFontItalicized;
            this.Host.FontUnderline = this.IsFontUnderlined;
            this.Host.LineWidth = (uint)this.LineWidth;
            this.Host.LineStyle = this.LineStyle;
            this.Host.LineColor = this.LineColor.ToWin32();
            this.Host.FillColor = this.FillColor.ToWin32();
            this.Host.FillOpacity = this.FillOpacity;
            this.Host.FillStyle = this.IsFillEnabled ? FillStyleEnum.Solid : FillStyleEnum.None;
            this.Host.HatchStyle = this.HatchStyle;
            this.Host.Tool = this.Tool;
            this.Host.Grid = this.IsGridEnabled;

            // Clears before loading because `Icons.Load` does nothing while the map still holds
            // items.
            this.Icons.Clear();
            this.Icons.Load();
            this.Host.PostInitialize();
        }

        /// <summary>
        /// Only positive icon ids are handled. The command still runs, with null, when the id isn't
        /// in the map.
        /// </summary>
        private void OnHostMouseLeftButtonDoubleClick(object sender, Honeywell.Ldc.Ui.MouseEventArgs e) {
            if (e.IconId > 0) {
                var dataContext = this.Icons.GetIconDataContext(e.IconId);
                this.IconDoubleClickedCommand?.Execute(dataContext);
            }
        }

        /// <summary>
        /// Cancels only when the command exists and its `Execute` returns false: false != false is
        /// false, so Cancel becomes true. With no command, null != false is true and Cancel stays
        /// false. The icon's `UserData`, written when it was deleted, goes to the command.
        /// </summary>
        private void OnHostIconRestore(object sender, IconEventArgs e) {
            e.Cancel = !(this.IconRestoredCommand?.Execute(new IconRestoredEventArgs(e.Id, ((Icon)e).UserData), true) != false);
        }

        /// <summary>
        /// Reports the icon's new rectangle to `IconMovedCommand`. Nothing happens when no command
        /// is bound or the icon has no data context.
        /// </summary>
        private void OnHostIconUpdate(object sender, Icon e) {
            if (this.IconMovedCommand == null) {
                return;
            }

            var dataContext = this.Icons.GetIconDataContext(e);

            if (dataContext == null) {
                return;
            }

            this.IconMovedCommand.Execute(new IconMoveParameters(dataContext, new Rect(e.Left, e.Top, e.Width, e.Height)));
        }

        /// <summary>
        /// Ignores deletions that `RemoveElement` starts. For a mapped icon, it drops the data
        /// context from the clipboard, stores the serialized data context in `UserData` (null if
        /// the data context isn't `IStringSerializable`), then runs `IconDeletedCommand`.
        /// </summary>
        private void OnHostIconDelete(object sender, Icon icon) {
            if (this.IsRemoving) {
                return;
            }

            var dataContext = this.GetIconDataContext(icon);

            if (dataContext != null) {
                this.Clipboard.Remove(dataContext);
                this.PasteCommand.RaiseCanExecuteChanged();
            }

            // Saves the flag so it can be restored afterwards. While the deleted command runs,
            // undo and redo also count as deleting.
            var temporaryIsDeletingFlag = this.IsDeleting;
            this.IsDeleting = this.IsDeleting || this.IsUndoingRedoing;

            if (dataContext != null) {
                icon.UserData = (dataContext as IStringSerializable)?.Serialize();
                this.IconDeletedCommand?.Execute(dataContext);
            }

            this.IsDeleting = temporaryIsDeletingFlag;
        }

        /// <summary>
        /// Only icons whose `UserData` holds text, such as the serialized data context
        /// `OnHostIconDelete` stores, go to `IconCreatedCommand`. Others return without changing
        /// Cancel. Cancel follows the same rule as in `OnHostIconRestore`, and `UserData` is
        /// cleared afterwards.
        /// </summary>
        private void OnHostIconCreate(object sender, IconEventArgs e) {
            if (string.IsNullOrWhiteSpace(((Icon)e).UserData)) {
                return;
            }

            e.Cancel = !(this.IconCreatedCommand?.Execute(new IconCreationParameters(e.Caption, new Rect(e.Left, e.Top, e.Width, e.Height), e.Image, ((Icon)e).Id, ((Icon)e).UserData), true) != false);

            ((Icon)e).UserData = null;
        }

        /// <summary>
        /// Maps host icons to their data contexts by icon id and by data context. The map holds
        /// items only while a binding exists, because `AddIcon` adds nothing without one.
        /// </summary>
        private sealed class IconCollection {
            public IconCollection(FloorplanControl floorplanControl) {
                this.FloorplanControl = floorplanControl;
            }

            private FloorplanControl FloorplanControl { get; }
            private MultiKeyDictionary<int, object, FloorplanControlIcon> Items { get; } = new MultiKeyDictionary<int, object, FloorplanControlIcon>();

            private IconDataContextBinding IconDataContextBinding { get; set; }

            private IEnumerable IconSource { get; set; }

            public Icon GetIcon(object dataContext) => this.Items.GetValueByKey2(dataContext, null)?.Icon;

            public object GetIconDataContext(Element icon) => this.Items.GetValueByKey1(icon.Id, null)?.DataContext;

            public object GetIconDataContext(int iconId) => this.Items.GetValueByKey1(iconId, null)?.DataContext;

            /// <summary>
            /// Returns early when the map already has items, so repeated calls don't create
            /// duplicate icons. It also returns when the host, the source or the binding is
            /// missing.
            /// </summary>
            public void Load() {
                if (this.Items.Count > 0) {
                    return;
                }

                if (this.FloorplanControl.CreatedHost == null || this.IconSource == null || this.IconDataContextBinding == null) {
                    return;
                }

                this.IconSource.Cast<object>().ForEach(this.AddIcon);
            }

            /// <summary>
            /// Unsubscribes from the old collection before replacing it, so its changes stop
            /// reaching this map. It then clears, subscribes to the new collection and loads.
            /// </summary>
            public void UpdateIconSource() {
                if (this.IconSource is INotifyCollectionChanged notifyCollectionChanged) {
                    notifyCollectionChanged.CollectionChanged -= this.OnIconsSourceCollectionChanged;
                }

                this.Clear();

                this.IconSource = this.FloorplanControl.IconsSource;

                if (this.IconSource is INotifyCollectionChanged notifyCollectionChanged2) {
                    notifyCollectionChanged2.CollectionChanged += this.OnIconsSourceCollectionChanged;
                }

                this.Load();
            }

            /// <summary>
            /// Clears before replacing the binding, so icons are unbound by the binding that
            /// created them.
            /// </summary>
            public void UpdateIconDataContextProxy() {
                this.Clear();

                this.IconDataContextBinding = this.FloorplanControl.IconDataContextProxy == null ? null : new IconDataContextBinding(this.FloorplanControl);

                this.Load();
            }

            /// <summary>
            /// Iterates over a copy, because `RemoveIcon` removes entries from `Items` during the
            /// loop.
            /// </summary>
            public void Clear() {
                this.Items.ToList().ForEach(this.RemoveIcon);
                this.Items.Clear();
            }

            /// <summary>
            /// The binding creates the host icon, and the pair is registered under its id and data
            /// context. The icon's initial rectangle is reported only when `Create` says the id is
            /// not temporary.
            /// </summary>
            private void AddIcon(object dataContext) {
                if (this.IconDataContextBinding == null) {
                    return;
                }

                var icon = this.IconDataContextBinding.Create(dataContext, out bool iconHasTemporaryId);

                this.Items.Add(icon.Id, dataContext, new FloorplanControlIcon(icon, dataContext));

                if (!iconHasTemporaryId) {
                    this.FloorplanControl.IconMovedCommand?.Execute(new IconMoveParameters(dataContext, new Rect(icon.Left, icon.Top, icon.Width, icon.Height)));
                }
            }

            /// <summary>
            /// Unbinds the data context, removes the icon from the host through `RemoveElement`,
            /// which suppresses the delete callback, and then drops the map entry.
            /// </summary>
            private void RemoveIcon(FloorplanControlIcon icon) {
                this.IconDataContextBinding.Unbind(icon.DataContext);
                this.FloorplanControl.RemoveElement(icon.Icon);
                this.Items.Remove(icon.Icon.Id, icon.DataContext);
            }

            /// <summary>
            /// Ignored before the host is created, because `LoadHost` rebuilds everything later.
            /// Reset reloads the whole source. Otherwise old items are removed by their data
            /// context, skipping ones not in the map, and new items are added. A Move lists the
            /// item in both, so its icon is removed and created again. Every handled change returns
            /// the tool to Select.
            /// </summary>
            private void OnIconsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
                if (this.FloorplanControl.CreatedHost == null) {
                    return;
                }

                if (e.Action == NotifyCollectionChangedAction.Reset) {
                    this.Clear();
                    this.Load();
                }

                var oldItems = e.OldItems;

                if (oldItems != null) {
                    oldItems.Cast<object>().Select(dataContext => this.Items.GetValueByKey2(dataContext, null)).Where(icon => icon != null).ForEach(this.RemoveIcon);
                }

                var newItems = e.NewItems;

                if (newItems != null) {
                    newItems.Cast<object>().ForEach(this.AddIcon);
                }
                this.FloorplanControl.Tool = ToolEnum.Select;
            }

            /// <summary>
            /// Pairs a host icon with its data context, so either one can be found from a single
            /// map entry.
            /// </summary>
            private sealed class FloorplanControlIcon {
                public FloorplanControlIcon(Icon icon, object dataContext) {
                    this.Icon = icon;
                    this.DataContext = dataContext;
                }

                public Icon Icon { get; }
                public object DataContext { get; }
            }
        }

        /// <summary>
        /// Opens the context menu when the right button is released near the point where it was
        /// pressed. Any left or right press closes the menu.
        /// </summary>
        private sealed class ContextMenuManager {
            public ContextMenuManager(FloorplanControl floorplanControl) {
                this.FloorplanControl = floorplanControl;
            }

            private FloorplanControl FloorplanControl { get; }
            private Point? RightMouseButtonDownPoint { get; set; }

            public void Load() {
                this.FloorplanControl.Host.MouseLeftButtonDown += this.OnHostMouseLeftButtonDown;
                this.FloorplanControl.Host.MouseRightButtonDown += this.OnHostMouseRightButtonDown;
                this.FloorplanControl.Host.MouseRightButtonUp += this.OnMouseRightButtonUp;
            }

            /// <summary>
            /// Closes any open menu and records where the right button went down.
            /// </summary>
            private void OnHostMouseRightButtonDown(object send, Honeywell.Ldc.Ui.MouseEventArgs e) {
                this.SetContextMenuIsOpen(false);
                this.RightMouseButtonDownPoint = new Point(e.X, e.Y);
            }

            private void OnHostMouseLeftButtonDown(object send, Honeywell.Ldc.Ui.MouseEventArgs e) {
                this.SetContextMenuIsOpen(false);
            }

            /// <summary>
            /// With no recorded press, closes and then opens the menu. If the pointer moved more
            /// than 3 on either axis, shows no menu and keeps the recorded point. Example: down at
            /// (10, 10), up at (12, 14): dy is 4, so no menu; up at (13, 12) opens it.
            /// </summary>
            private void OnMouseRightButtonUp(object sender, Honeywell.Ldc.Ui.MouseEventArgs e) {
                if (this.RightMouseButtonDownPoint == null) {
                    this.SetContextMenuIsOpen(false);
                    this.SetContextMenuIsOpen(true);
                    return;
                }

                if (Math.Abs(e.X - this.RightMouseButtonDownPoint.Value.X) > 3 ||
                    Math.Abs(e.Y - this.RightMouseButtonDownPoint.Value.Y) > 3) {
                    return;
                }

                this.RightMouseButtonDownPoint = null;
                this.SetContextMenuIsOpen(true);
            }

            /// <summary>
            /// Sets `IsOpen` only when it differs from the requested state, and does nothing when
            /// the control has no `ContextMenu`.
            /// </summary>
            private void SetContextMenuIsOpen(bool isOpen) {
                if (this.FloorplanControl.ContextMenu != null && this.FloorplanControl.ContextMenu.IsOpen != isOpen) {
                    this.FloorplanControl.ContextMenu.IsOpen = isOpen;
                }
            }
        }
    }
}
