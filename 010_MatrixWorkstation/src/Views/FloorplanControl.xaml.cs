namespace Matrix.Workstation.Views
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using Common;
    using Infragistics.Windows.Controls;
    using Matrix.Common.Db;
    using ViewModels;

    /// <summary>
    /// Interaction logic for FloorplanControl.xaml
    /// </summary>
    internal sealed partial class FloorplanControl
    {
        /// <summary>
        /// Identifies the <see cref="BackgroundSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundSourceProperty = DependencyProperty.Register(
            nameof(BackgroundSource),
            typeof(string),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(null, OnBackgroundSourceChanged));

        /// <summary>
        /// Identifies the <see cref="DrawingSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DrawingSourceProperty = DependencyProperty.Register(
            nameof(DrawingSource),
            typeof(string),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(null, OnDrawingSourceChanged));

        /// <summary>
        /// Identifies the <see cref="BackgroundColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register(
            nameof(BackgroundColor),
            typeof(Color),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(default(Color), OnBackgroundColorChanged));

        /// <summary>
        /// Identifies the <see cref="ForegroundColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundColorProperty = DependencyProperty.Register(
            nameof(ForegroundColor),
            typeof(Color),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(default(Color), OnForegroundColorChanged));

        /// <summary>
        /// Identifies the <see cref="IconBindingFactory"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconBindingFactoryProperty = DependencyProperty.Register(
            nameof(IconBindingFactory),
            typeof(IIconBindingFactory),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(null, OnIconDataContextProxyChanged));

        /// <summary>
        /// Identifies the <see cref="IconsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconsSourceProperty = DependencyProperty.Register(
            nameof(IconsSource),
            typeof(IEnumerable),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(null, OnIconsSourceChanged));

        /// <summary>
        /// Identifies the <see cref="Overview"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OverviewProperty = DependencyProperty.Register(
            nameof(Overview),
            typeof(OverviewPane),
            typeof(FloorplanControl),
            new FrameworkPropertyMetadata(null, OnOverviewChanged));

        /// <summary>
        /// Identifies the <see cref="IconDoubleClickCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconDoubleClickCommandProperty = DependencyProperty.Register(
            nameof(IconDoubleClickCommand),
            typeof(ICommand),
            typeof(FloorplanControl));

        /// <summary>
        /// Identifies the <see cref="IconClickCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconClickCommandProperty = DependencyProperty.Register(
            nameof(IconClickCommand),
            typeof(ICommand),
            typeof(FloorplanControl));

        /// <summary>
        /// Identifies the <see cref="IconSelectCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconSelectCommandProperty = DependencyProperty.Register(
            nameof(IconSelectCommand),
            typeof(ICommand),
            typeof(FloorplanControl));

        /// <summary>
        /// Identifies the <see cref="IconContextCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconContextCommandProperty = DependencyProperty.Register(
            nameof(IconContextCommand),
            typeof(ICommand),
            typeof(FloorplanControl));

        /// <summary>
        /// Initializes a new instance of the <see cref="FloorplanControl"/> class
        /// </summary>
        public FloorplanControl()
        {
            this.InitializeComponent();

            this.Icons = new IconCollection(this);
            this.ZoomFullCommand = new DelegateCommand(() => this.CreatedHost?.ZoomFull());
            this.ZoomInCommand = new DelegateCommand(() => this.CreatedHost?.ZoomIn());
            this.ZoomOutCommand = new DelegateCommand(() => this.CreatedHost?.ZoomOut());
            // The command parameter must be an IconZoomEventArgs; zooming an untracked data
            // context does nothing.
            this.ZoomIconCommand = new DelegateCommand<IconZoomEventArgs>(e => this.ZoomIcon(e.DataContext, e.ZoomLevel));

            this.Loaded += this.OnLoaded;
            this.Host.MouseLeftButtonDown += this.OnHostMouseLeftButtonDown;
            this.Host.MouseLeftButtonDoubleClick += this.OnHostMouseLeftButtonDoubleClick;
            this.Host.MouseLeftButtonUp += this.OnHostMouseLeftButtonUp;
            this.Host.MouseRightButtonUp += this.OnHostMouseRightButtonUp;

            new ContextMenuManager(this).Enable();
        }

        /// <summary>
        /// Gets a value which is the host or null if not created
        /// </summary>
        private Honeywell.Ldc.Ui.DrawControlWpf CreatedHost
        {
            // Host members must not be called before the native drawing is created, so most
            // callers go through this and do nothing when it is null.
            get { return this.Host?.IsCreated == true ? this.Host : null; }
        }

        /// <summary>
        /// Gets a value which is the icon collection
        /// </summary>
        private IconCollection Icons { get; }

        /// <summary>
        /// Gets a value which is the zoom in command
        /// </summary>
        public ICommand ZoomInCommand { get; }

        /// <summary>
        /// Gets a value which is the zoom out command
        /// </summary>
        public ICommand ZoomOutCommand { get; }

        /// <summary>
        /// Gets a value which is the zoom full command
        /// </summary>
        public ICommand ZoomFullCommand { get; }

        /// <summary>
        /// Gets a value which is zoom icons command
        /// </summary>
        public ICommand ZoomIconCommand { get; }

        /// <summary>
        /// Gets the image source of the background
        /// </summary>
        public string BackgroundSource
        {
            get { return this.GetValue(BackgroundSourceProperty) as string; }
            set { this.SetValue(BackgroundSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image source of the drawing
        /// </summary>
        public string DrawingSource
        {
            get { return this.GetValue(DrawingSourceProperty) as string; }
            set { this.SetValue(DrawingSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background color
        /// </summary>
        public Color BackgroundColor
        {
            get { return (Color?)this.GetValue(BackgroundColorProperty) ?? default(Color); }
            set { this.SetValue(BackgroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground color
        /// </summary>
        public Color ForegroundColor
        {
            get { return (Color?)this.GetValue(ForegroundColorProperty) ?? default(Color); }
            set { this.SetValue(ForegroundColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the factory for creating <see cref="IIconBinding"/>
        /// </summary>
        public IIconBindingFactory IconBindingFactory
        {
            get { return this.GetValue(IconBindingFactoryProperty) as IIconBindingFactory; }
            set { this.SetValue(IconBindingFactoryProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icons source
        /// </summary>
        public IEnumerable IconsSource
        {
            get { return this.GetValue(IconsSourceProperty) as IEnumerable; }
            set { this.SetValue(IconsSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the overview pane
        /// </summary>
        public OverviewPane Overview
        {
            get { return (OverviewPane)this.GetValue(OverviewProperty); }
            set { this.SetValue(OverviewProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command to execute when the icon is double clicked
        /// </summary>
        public ICommand IconDoubleClickCommand
        {
            get { return (ICommand)this.GetValue(IconDoubleClickCommandProperty); }
            set { this.SetValue(IconDoubleClickCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command to execute when the icon is clicked
        /// </summary>
        public ICommand IconClickCommand
        {
            get { return (ICommand)this.GetValue(IconClickCommandProperty); }
            set { this.SetValue(IconClickCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command to exectute when the icon is selected
        /// </summary>
        public ICommand IconSelectCommand
        {
            get { return (ICommand)this.GetValue(IconSelectCommandProperty); }
            set { this.SetValue(IconSelectCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command to execute when the icon is right clicked
        /// </summary>
        public ICommand IconContextCommand
        {
            get { return (ICommand)this.GetValue(IconContextCommandProperty); }
            set { this.SetValue(IconContextCommandProperty, value); }
        }

        /// <summary>
        /// Initializes the given overview with the draw instance
        /// </summary>
        /// <param name="host">Overview control host</param>
        public void InitializeOverview(Honeywell.Ldc.Ui.OverviewControlWpf host)
        {
            // Before the host exists the overview is left unconnected.
            if (this.CreatedHost != null)
            {
                host.Draw = this.Host;
            }
        }

        /// <summary>
        /// Print floorplan
        /// </summary>
        public void Print(IntPtr hDc, int left, int top, int width, int height, bool saveToner)
        {
            this.CreatedHost?.Print(hDc, left, top, width, height, saveToner);
        }

        /// <summary>
        /// Creates an icon
        /// </summary>
        private Honeywell.Ldc.Ui.Icon CreateIcon(string caption, string imagePath, double x, double y, double width, double height)
        {
            return this.CreatedHost?.CreateIcon(caption, imagePath, x, y, width, height);
        }

        /// <summary>
        /// Gets the icon from the given data context
        /// </summary>
        private Honeywell.Ldc.Ui.Icon GetIcon(object dataContext)
        {
            return this.Icons.GetIcon(dataContext);
        }

        /// <summary>
        /// Gets the icon binding from the given data context
        /// </summary>
        private IIconBinding GetIconBinding(object dataContext)
        {
            return this.Icons.GetIconBinding(dataContext);
        }

        /// <summary>
        /// Gets the icon data context
        /// </summary>
        private object GetIconDataContext(int iconId)
        {
            return this.Icons.GetIconDataContext(iconId);
        }

        /// <summary>
        /// Removes the given element
        /// </summary>
        private void RemoveElement(Honeywell.Ldc.Ui.Element element)
        {
            this.CreatedHost?.RemoveElement(element);
        }

        /// <summary>
        /// Loads the content of the plan.
        /// </summary>
        private void Load()
        {
            // Before the native host is created nothing can be drawn, so the call returns and the
            // Loaded handler stays attached for a later attempt.
            if (this.CreatedHost?.IsCreated != true)
            {
                return;
            }

            this.SizeChanged += this.OnSizeChanged;
            // Load runs once per successful load: it unhooks itself from Loaded so a later Loaded
            // event does not clear and rebuild the plan, and SizeChanged is only hooked once the
            // host exists.
            this.Loaded -= this.OnLoaded;
            this.Overview?.SetFloorplanControl(this);
            // The host is cleared below, so any icons still tracked would point at removed
            // elements; dropping them first keeps Items in step with what is drawn.
            this.Icons.Clear();

            this.Host.Clear();
            this.Host.BackgroundColor = this.BackgroundColor.ToWin32();
            // The background object is created even when the source is empty, because the overview
            // pane sizes itself from it.
            this.Host.CreateBackground(this.BackgroundSource); // overview pane needs this to size correctly, so even if background is empty, we have to create this object
            if (!string.IsNullOrWhiteSpace(this.DrawingSource))
            {
                this.Host.CreateImage(this.DrawingSource);
            }
            this.Host.ForegroundColor = this.ForegroundColor.ToWin32();
            // Icons go last, after background, drawing and colours, so they are created on the
            // freshly cleared host; Icons.Load does nothing if icons already exist or the source
            // or factory is missing.
            this.Icons.Load();
        }

        /// <summary>
        /// Zoom an icon
        /// </summary>
        private void ZoomIcon(object iconDataContext, double zoomLevel)
        {
            Honeywell.Ldc.Ui.Icon icon = this.GetIcon(iconDataContext);
            if (icon != null)
            {
                this.CreatedHost?.ZoomIcon(icon, zoomLevel);
            }
        }

        /// <summary>
        /// Handles the <see cref="FrameworkElement.Loaded"/> event
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            this.Load();
        }

        /// <summary>
        /// Occurs when left mouse button went up above the host draw
        /// </summary>
        private void OnHostMouseLeftButtonUp(object sender, Honeywell.Ldc.Ui.MouseEventArgs e)
        {
            this.ExecuteIconCommand(e.IconId, this.IconClickCommand);
        }

        /// <summary>
        /// Occurs when right mouse button went up above the host draw
        /// </summary>
        private void OnHostMouseRightButtonUp(object sender, Honeywell.Ldc.Ui.MouseEventArgs e)
        {
            bool openContextMenu = true;
            // Right-clicks on empty space (icon id zero or less) do not run the context command at
            // all.
            if (e.IconId > 0)
            {
                // For smoke control devices inside a free shape the command receives null instead
                // of the icon, so no device menu is offered for them.
                if (e.IsIconsInsideFreeShape)
                {
                    FloorplanIconViewModel iconViewModel = this.GetIconDataContext(e.IconId) as FloorplanIconViewModel;
                    if (iconViewModel != null)
                    {
                        if (iconViewModel.Device?.Model != null && iconViewModel.Device.Model.DeviceType.CategoryKey == DeviceType.SmokeControl)
                        {
                            openContextMenu = false;
                        }
                    }
                }

                // Inside this block the icon id is always positive, so the argument is the icon's
                // data context unless the check above suppressed the menu, in which case the
                // command still runs but with null.
                this.IconContextCommand?.Execute((e.IconId > 0 && openContextMenu) ? this.GetIconDataContext(e.IconId) : null);
            }
        }

        /// <summary>
        /// Occurs when left mouse button is double clicked above the host draw
        /// </summary>
        private void OnHostMouseLeftButtonDoubleClick(object sender, Honeywell.Ldc.Ui.MouseEventArgs e)
        {
            this.ExecuteIconCommand(e.IconId, this.IconDoubleClickCommand);
        }

        /// <summary>
        /// Occurs when left mouse button went down above the host draw
        /// </summary>
        private void OnHostMouseLeftButtonDown(object sender, Honeywell.Ldc.Ui.MouseEventArgs e)
        {
            object iconDataContext = this.GetIconDataContext(e.IconId);
            if (iconDataContext != null)
            {
                // Icon bounds from the host are relative to the control, so they are shifted by
                // the control's screen position to give screen coordinates.
                Point screenOffset = this.PointToScreen(new Point(0, 0));
                double width = e.IconRight - e.IconLeft;
                double height = e.IconBottom - e.IconTop;

                // A zero-size icon or an off-screen offset would give a meaningless rectangle, so
                // selection is not reported in that case.
                if (width > 0 && height > 0 && !double.IsInfinity(screenOffset.X) && !double.IsInfinity(screenOffset.Y))
                {
                    var iconRect = new Rect(e.IconLeft + screenOffset.X, e.IconTop + screenOffset.Y, width, height);
                    if (this.ActualWidth > 0 && this.ActualHeight > 0)
                    {
                        // The reported rectangle is clipped to the control's on-screen bounds;
                        // e.g. an icon at screen x 950 to 1050 on a control ending at 1000 is
                        // reported 50 wide.
                        iconRect.Intersect(new Rect(screenOffset.X, screenOffset.Y, this.ActualWidth, this.ActualHeight));
                        this.IconSelectCommand?.Execute(new IconSelectEventArgs(iconDataContext, iconRect));
                    }
                }
            }
        }

        /// <summary>
        /// Executes a command with the icon data context
        /// </summary>
        private void ExecuteIconCommand(int iconId, ICommand command)
        {
            object dataContext = this.GetIconDataContext(iconId);
            if (dataContext != null && command != null)
            {
                command.Execute(dataContext);
            }
        }

        /// <summary>
        /// Sets an element property
        /// </summary>
        private static void SetElementProperty<T>(DependencyObject d, object value, Action<Honeywell.Ldc.Ui.DrawControlWpf, T> set)
        {
            FloorplanControl fp = (FloorplanControl)d;
            if (fp.CreatedHost?.IsCreated == true)
            {
                set(fp.Host, (T)value);
            }
        }

        /// <summary>
        /// Occurs when the <see cref="BackgroundSource"/> has changed
        /// </summary>
        private static void OnBackgroundSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FloorplanControl fp = (FloorplanControl)d;
            if (fp.CreatedHost?.IsCreated != true)
            {
                return;
            }

            // Unlike Load, an empty source here leaves no background object at all.
            fp.Host.ClearBackground();
            string source = e.NewValue?.ToString();
            if (!string.IsNullOrEmpty(source))
            {
                fp.Host.CreateBackground(source);
            }

            // PostInitialize is called after the background is replaced so the host updates its
            // layout for the new content.
            fp.Host.PostInitialize();
        }

        /// <summary>
        /// Occurs when the <see cref="DrawingSource"/> has changed
        /// </summary>
        private static void OnDrawingSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Recreate drawing
            FloorplanControl fp = (FloorplanControl)d;
            if (fp.CreatedHost?.IsCreated != true)
            {
                return;
            }

            // Counts down so removing an element does not shift the indices still to be visited;
            // the loop uses n - 1 so the unsigned counter never goes below zero.
            for (uint n = fp.Host.ElementCount; n > 0; n--)
            {
                Honeywell.Ldc.Ui.Element element = fp.Host.GetElement(n - 1);
                // Image, rectangle and image icon elements are kept; everything else is treated as
                // the old drawing and removed before the new one is created.
                if (!element.Type.In(Honeywell.Ldc.Ui.ElementTypeEnum.cIMAGE, Honeywell.Ldc.Ui.ElementTypeEnum.cRECANGLE, Honeywell.Ldc.Ui.ElementTypeEnum.cIMAGE_ICON))
                {
                    fp.Host.RemoveElement(element);
                }
            }

            string source = e.NewValue?.ToString();
            if (!string.IsNullOrEmpty(source))
            {
                fp.Host.CreateImage(source);
            }

            fp.Host.PostInitialize();
        }

        /// <summary>
        /// Occurs when the <see cref="BackgroundColor"/> has changed
        /// </summary>
        private static void OnBackgroundColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetElementProperty<Color>(d, e.NewValue, (fp, v) => fp.BackgroundColor = v.ToWin32());
        }

        /// <summary>
        ///     Occurs when the <see cref="ForegroundColor"/> has changed
        /// </summary>
        private static void OnForegroundColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SetElementProperty<Color>(d, e.NewValue, (fp, v) => fp.ForegroundColor = v.ToWin32());
        }

        /// <summary>
        /// Occurs when the <see cref="IconBindingFactory"/> has changed.
        /// </summary>
        private static void OnIconDataContextProxyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FloorplanControl)d).Icons.UpdateIconBindingFactory();
        }

        /// <summary>
        /// Occurs when the <see cref="IconsSource"/> has changed.
        /// </summary>
        private static void OnIconsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FloorplanControl)d).Icons.UpdateIconSource();
        }

        /// <summary>
        /// Occurs when the <see cref="Overview"/> has changed.
        /// </summary>
        private static void OnOverviewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The overview is attached only once the host exists; before that, Load attaches it.
            SetElementProperty<OverviewPane>(d, e.NewValue, (fp, v) => v?.SetFloorplanControl((FloorplanControl)d));
        }

        /// <summary>
        /// Occurs when this instance sizes have changed.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ToolWindow window = ((UIElement)this).FindVisualParent<WorkstationPaneToolWindow>();
            if (window?.WindowState == WindowState.Maximized)
            {
                if (this.CreatedHost?.IsCreated == true)
                {
                    // Relayout is queued at Send priority rather than run inline, and only while
                    // the containing tool window is maximized.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, (Action)this.Host.PostInitialize);
                }
            }
        }

        /// <summary>
        /// Provides the icon data structure management
        /// </summary>
        private sealed class IconCollection
        {
            /// <summary>
            /// Initialize the icon collection
            /// </summary>
            public IconCollection(FloorplanControl floorplanControl)
            {
                this.FloorplanControl = floorplanControl;
            }

            /// <summary>
            /// Gets the floorplan contro instance
            /// </summary>
            private FloorplanControl FloorplanControl { get; }

            /// <summary>
            /// Gets or sets the icon binding factory
            /// </summary>
            private IIconBindingFactory IconBindingFactory { get; set; }

            /// <summary>
            /// Gets or sets the icon source to create icons
            /// </summary>
            private IEnumerable IconSource { get; set; }

            /// <summary>
            /// Gets a value which are the items
            /// </summary>
            private MultiKeyDictionary<int, object, FloorplanControlIcon> Items { get; } = new MultiKeyDictionary<int, object, FloorplanControlIcon>();

            /// <summary>
            /// Gets the icon from the given data context
            /// </summary>
            public Honeywell.Ldc.Ui.Icon GetIcon(object dataContext)
            {
                return this.Items.GetValueByKey2(dataContext)?.Icon;
            }

            /// <summary>
            /// Gets the icon binding for the given data context
            /// </summary>
            public IIconBinding GetIconBinding(object dataContext)
            {
                return this.Items.GetValueByKey2(dataContext)?.Binding;
            }

            /// <summary>
            /// Gets the icon data context
            /// </summary>
            public object GetIconDataContext(int iconId)
            {
                return this.Items.GetValueByKey1(iconId)?.DataContext;
            }

            /// <summary>
            /// Loads the icons
            /// </summary>
            public void Load()
            {
                // Loading is skipped when icons already exist, so calling Load twice never creates
                // duplicate icons; callers clear first to force a rebuild.
                if (this.Items.Count > 0)
                {
                    return;
                }

                if (this.FloorplanControl.CreatedHost == null || this.IconSource == null || this.IconBindingFactory == null)
                {
                    return;
                }

                // Create all icons
                this.IconSource.Cast<object>().ForEach(this.AddIcon);

                // Update layout
                this.FloorplanControl.Host.PostInitialize();
            }

            /// <summary>
            /// Update the icon source
            /// </summary>
            public void UpdateIconSource()
            {
                INotifyCollectionChanged oldSource = this.IconSource as INotifyCollectionChanged;
                if (oldSource != null)
                {
                    // The handler is detached from the old source so changes to a list no longer
                    // shown do not add icons to this plan.
                    oldSource.CollectionChanged -= this.OnIconsSourceCollectionChanged;
                }

                // Existing icons belong to the old source and are removed before the new source is
                // stored, so no icon survives a source change.
                this.Clear();
                this.IconSource = this.FloorplanControl.IconsSource;
                INotifyCollectionChanged newSource = this.IconSource as INotifyCollectionChanged;
                if (newSource != null)
                {
                    newSource.CollectionChanged += this.OnIconsSourceCollectionChanged;
                }

                this.Load();
            }

            /// <summary>
            /// Update the icon binding factory
            /// </summary>
            public void UpdateIconBindingFactory()
            {
                // Icons are rebuilt whenever the factory changes, because each binding was made by
                // the previous factory.
                this.Clear();
                this.IconBindingFactory = this.FloorplanControl.IconBindingFactory;
                this.Load();
            }

            /// <summary>
            /// Clears all icon
            /// </summary>
            public void Clear()
            {
                // Iterates over a copy because RemoveIcon removes entries from Items while the
                // loop runs.
                this.Items.ToList().ForEach(this.RemoveIcon);
                this.Items.Clear();
            }

            /// <summary>
            /// Creates an <see cref="Honeywell.Ldc.Ui.Icon"/> at a specific position
            /// </summary>
            private void AddIcon(object dataContext)
            {
                if (this.IconBindingFactory == null)
                {
                    return;
                }

                IconCreationParameters parameters = this.IconBindingFactory.GetCreationParameters(dataContext);
                Honeywell.Ldc.Ui.Icon icon = this.FloorplanControl.CreateIcon(parameters.Caption, parameters.ImageFilePath, parameters.Rectangle.Left, parameters.Rectangle.Top, parameters.Rectangle.Width, parameters.Rectangle.Height);
                IIconBinding binding = this.IconBindingFactory.Create(dataContext, new IconDecorator(icon));
                // Items is keyed both by host icon id (for mouse events) and by data context (for
                // zoom and removal); adding the same data context twice is left to the
                // dictionary's rules.
                this.Items.Add(icon.Id, dataContext, new FloorplanControlIcon(icon, dataContext, binding));
                // Bind runs only after the entry is stored, so any lookup made while binding finds
                // the icon.
                binding.Bind();
            }

            /// <summary>
            /// Removes an <see cref="Honeywell.Ldc.Ui.Icon"/>
            /// </summary>
            private void RemoveIcon(FloorplanControlIcon icon)
            {
                // The binding is unbound before the element is removed so it stops writing to an
                // icon that no longer exists.
                this.FloorplanControl.GetIconBinding(icon.DataContext).Unbind();
                this.FloorplanControl.RemoveElement(icon.Icon);
                this.Items.Remove(icon.Icon.Id, icon.DataContext);
            }

            /// <summary>
            /// Occurs when the collection changes
            /// </summary>
            private void OnIconsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Changes arriving before the host exists are ignored; Load later builds icons
                // from the full source.
                if (this.FloorplanControl.CreatedHost == null)
                {
                    return;
                }

                // A Reset notification carries no item lists, so all icons are rebuilt from the
                // source.
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    this.Clear();
                    this.Load();
                    return;
                }

                IList oldItems = e.OldItems;
                // Old items without a tracked icon are skipped.
                oldItems?.Cast<object>().Select(p => this.Items.GetValueByKey2(p)).Where(p => p != null).ForEach(this.RemoveIcon);

                IList newItems = e.NewItems;
                newItems?.Cast<object>().ForEach(this.AddIcon);
            }

            /// <summary>
            /// Provides information for created icons
            /// </summary>
            private sealed class FloorplanControlIcon
            {
                /// <summary>
                /// Initializes a new instance of the <see cref="FloorplanControlIcon"/> class
                /// </summary>
                public FloorplanControlIcon(Honeywell.Ldc.Ui.Icon icon, object dataContext, IIconBinding binding)
                {
                    this.Icon = icon;
                    this.DataContext = dataContext;
                    this.Binding = binding;
                }

                /// <summary>
                /// Gets the icon instance
                /// </summary>
                public Honeywell.Ldc.Ui.Icon Icon { get; }

                /// <summary>
                /// Gets the data context of the icon
                /// </summary>
                public object DataContext { get; }

                /// <summary>
                /// Gets the icon binding instance
                /// </summary>
                public IIconBinding Binding { get; }
            }
        }

        /// <summary>
        /// Manages the icon context menu
        /// </summary>
        private sealed class ContextMenuManager
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ContextMenuManager"/> class
            /// </summary>
            public ContextMenuManager(FloorplanControl floorplanControl)
            {
                this.FloorplanControl = floorplanControl;
            }

            /// <summary>
            /// Gets the floorplan control instance
            /// </summary>
            private FloorplanControl FloorplanControl { get; }

            /// <summary>
            /// Gets or sets a mouse right button down point
            /// </summary>
            private Point? RightMouseButtonDownPoint { get; set; }

            /// <summary>
            /// Enable the context menu manager
            /// </summary>
            public void Enable()
            {
                this.FloorplanControl.Host.MouseRightButtonDown += this.OnHostMouseRightButtonDown;
                this.FloorplanControl.Host.MouseRightButtonUp += this.OnMouseRightButtonUp;
            }

            /// <summary>
            /// Occurs when the mouse right button is down on the floorplan
            /// </summary>
            private void OnHostMouseRightButtonDown(object send, Honeywell.Ldc.Ui.MouseEventArgs e)
            {
                this.RightMouseButtonDownPoint = new Point(e.X, e.Y);
            }

            /// <summary>
            /// Occurs when the mouse right button is up the floorplan
            /// </summary>
            private void OnMouseRightButtonUp(object sender, Honeywell.Ldc.Ui.MouseEventArgs e)
            {
                Point pos;
                if (this.RightMouseButtonDownPoint != null)
                {
                    // A right drag of more than 3 pixels on either axis is treated as a pan, not a
                    // click, so no menu opens; the stored press point is kept in that case.
                    if (Math.Abs(e.X - this.RightMouseButtonDownPoint.Value.X) > 3 || Math.Abs(e.Y - this.RightMouseButtonDownPoint.Value.Y) > 3)
                    {
                        // Moved too far
                        return;
                    }

                    pos = this.FloorplanControl.PointToScreen(this.RightMouseButtonDownPoint.Value);
                    this.RightMouseButtonDownPoint = null;
                }
                else
                {
                    // Without a recorded press point the menu is placed at the current cursor
                    // position in screen pixels.
                    global::Matrix.Common.Interop.User32.Point fpos = default(global::Matrix.Common.Interop.User32.Point);
                    global::Matrix.Common.Interop.User32.NativeMethods.GetCursorPos(out fpos);
                    pos = new Point(fpos.X, fpos.Y);
                }

                // The menu opens only over an icon; this runs alongside the control's own
                // right-button handler that executes the context command.
                if (e.IconId > 0)
                {
                    this.OpenContextMenu(pos.X, pos.Y);
                }
            }

            /// <summary>
            /// Opens the context menu
            /// </summary>
            private void OpenContextMenu(double x, double y)
            {
                if (this.FloorplanControl.ContextMenu != null)
                {
                    this.FloorplanControl.ContextMenu.Placement = PlacementMode.AbsolutePoint;
                    this.FloorplanControl.ContextMenu.HorizontalOffset = x;
                    this.FloorplanControl.ContextMenu.VerticalOffset = y;
                    this.FloorplanControl.ContextMenu.PlacementTarget = this.FloorplanControl;
                    this.FloorplanControl.ContextMenu.IsOpen = true;
                }
            }
        }    
    }

    /// <summary>
    /// Decorator for the <see cref="Honeywell.Ldc.Ui.Icon"/> class
    /// </summary>
    internal sealed class IconDecorator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IconDecorator"/> class
        /// </summary>
        public IconDecorator(Honeywell.Ldc.Ui.Icon icon)
        {
            this.Icon = icon;
        }

        /// <summary>
        /// Gets the icon instance
        /// </summary>
        private Honeywell.Ldc.Ui.Icon Icon { get; }

        /// <summary>
        /// Sets the image filepath
        /// </summary>
        public void SetImageFilePath(string filePath)
        {
            this.Icon.Image = filePath;
        }

        /// <summary>
        /// Sets the caption
        /// </summary>
        public void SetCaption(string caption)
        {
            this.Icon.Caption = caption;
        }

        /// <summary>
        /// Sets the tint
        /// </summary>
        public void SetTint(Color? color)
        {
            // Passing HasValue as the flag turns the tint off for null; the colour value 0 is then
            // not used as a colour.
            this.Icon.SetTint(color.HasValue, color.HasValue ? color.GetValueOrDefault().ToWin32() : 0);
        }

        /// <summary>
        /// Sets the line color
        /// </summary>
        public void SetLineColor(Color? color)
        {
            if (color.HasValue)
            {
                this.Icon.LineColor = color.Value.ToWin32();
            }

            // A null colour makes the line transparent and leaves the previous line colour stored
            // on the icon.
            this.Icon.LineTransparent = !color.HasValue;
        }

        /// <summary>
        /// Sets the footer text 1
        /// </summary>
        public void SetFooter1(string text)
        {
            this.Icon.Footer1 = text;
        }

        /// <summary>
        /// Sets the footer text 2
        /// </summary>
        public void SetFooter2(string text)
        {
            this.Icon.Footer2 = text;
        }

        /// <summary>
        /// Sets the icon alpha
        /// </summary>
        public void SetAlpha(byte alpha)
        {
            this.Icon.Alpha = alpha;
        }

        /// <summary>
        /// Sets the inner text
        /// </summary>
        public void SetInnerText(string text)
        {
            this.Icon.InnerText = text;
        }

        /// <summary>
        /// Sets icon visible
        /// </summary>
        public void SetVisible(bool isVisible)
        {
            this.Icon.Visible = isVisible;
        }

        /// <summary>
        /// Sets the left image
        /// </summary>
        public void SetLeftImage(string leftImage)
        {
            this.Icon.LeftImage = leftImage;
        }

        /// <summary>
        /// Sets the fill rectangle
        /// </summary>
        public void SetFill(Color? color)
        {
            this.Icon.SetFillRect(color.HasValue, color.HasValue ? color.GetValueOrDefault().ToWin32() : 0);
        }

        /// <summary>
        /// Sets the blink tint
        /// </summary>
        public void SetBlinkTint(bool blink)
        {
            this.Icon.SetBlinkTint(blink);
        }

        /// <summary>
        /// Sets the outline
        /// </summary>
        public void SetOutline(Color? color)
        {
            this.Icon.SetOutline(color.HasValue, color.HasValue ? color.GetValueOrDefault().ToWin32() : 0);
        }

        /// <summary>
        /// Sets the blink outline
        /// </summary>
        public void SetBlinkOutline(bool blink)
        {
            this.Icon.SetBlinkOutline(blink);
        }

        /// <summary>
        /// Sets the expandbox
        /// </summary>
        public void SetExpandbox(Color? color)
        {
            this.Icon.SetExpandbox(color.HasValue, color.HasValue ? color.GetValueOrDefault().ToWin32() : 0, 3);
        }
    }

    /// <summary>
    /// Holds the icon zoom event arguments
    /// </summary>
    internal sealed class IconZoomEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IconZoomEventArgs"/> class
        /// </summary>
        public IconZoomEventArgs(object dataContext, double zoomLevel)
        {
            this.DataContext = dataContext;
            this.ZoomLevel = zoomLevel;
        }

        /// <summary>
        /// Gets the icon data context
        /// </summary>
        public object DataContext { get; }

        /// <summary>
        /// Gets the zoom level
        /// </summary>
        public double ZoomLevel { get; }
    }

    /// <summary>
    /// Holds the icon creation parameters
    /// </summary>
    internal sealed class IconCreationParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IconCreationParameters"/> class
        /// </summary>
        public IconCreationParameters(string caption, Rect rectangle, string imageFilePath)
        {
            this.Caption = caption;
            this.Rectangle = rectangle;
            this.ImageFilePath = imageFilePath;
        }

        /// <summary>
        /// Gets the icon caption
        /// </summary>
        public string Caption { get; }

        /// <summary>
        /// Gets the icon position and size
        /// </summary>
        public Rect Rectangle { get; }

        /// <summary>
        /// Gets the icon image file path
        /// </summary>
        public string ImageFilePath { get; }
    }

    /// <summary>
    /// Provides data for the <see cref="FloorplanControl.IconSelectCommand"/>
    /// </summary>
    internal sealed class IconSelectEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IconSelectEventArgs"/> class
        /// </summary>
        public IconSelectEventArgs(object dataContext, Rect rect)
        {
            this.DataContext = dataContext;
            this.Rect = rect;
        }

        /// <summary>
        /// Gets the icon data context
        /// </summary>
        public object DataContext { get; }

        /// <summary>
        /// Gets the icon position and size
        /// </summary>
        public Rect Rect { get; }
    }
}
