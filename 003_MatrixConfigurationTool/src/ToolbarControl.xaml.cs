/*
 * Holds a drawing editor toolbar's state as WPF dependency properties, so the toolbar's markup and
 * the hosting view can bind to the same values. The command properties are slots that the host
 * fills with ICommand instances; this class only stores them. The style properties (font, line,
 * fill, tool, grid, simulation) bind two-way by default, so edits made in the toolbar flow back to
 * the host's bound source. A chain of change callbacks keeps the fill settings consistent:
 * clearing HasFillColor or picking a transparent fill clears IsFillEnabled, which clears
 * FillOpacity, which resets HatchStyle to None. The constructor loads the sorted names of the
 * installed font families into the read-only FontNames property.
 */
namespace Matrix.ConfigurationTool {
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Honeywell.Ldc.Ui;
    /// <summary>
    /// Interaction logic for ToolbarControl.xaml
    /// </summary>
    public sealed partial class ToolbarControl : UserControl {

        /// <summary>
        /// Command slot with a null default; its plain PropertyMetadata makes bindings one-way by
        /// default, so the host supplies the command and the toolbar never writes back to it.
        /// </summary>
        public static readonly DependencyProperty SetLineColorCommandProperty =
            DependencyProperty.Register(
                "SetLineColorCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Same pattern as SetLineColorCommand: null until the host binds or assigns a command, and
        /// one-way by default.
        /// </summary>
        public static readonly DependencyProperty SetFillColorCommandProperty =
            DependencyProperty.Register(
                "SetFillColorCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Command slot registered like the other commands; it is separate from the FillOpacity
        /// flag below, which holds state rather than an action.
        /// </summary>
        public static readonly DependencyProperty SetFillOpacityCommandProperty =
            DependencyProperty.Register(
                "SetFillOpacityCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// First of the Add* command slots; each one is registered the same way, with a null
        /// default and one-way binding.
        /// </summary>
        public static readonly DependencyProperty AddImageCommandProperty =
            DependencyProperty.Register(
                "AddImageCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        public static readonly DependencyProperty AddBackgroundCommandProperty =
            DependencyProperty.Register(
                "AddBackgroundCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        public static readonly DependencyProperty AddScreenCommandProperty =
            DependencyProperty.Register(
                "AddScreenCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        public static readonly DependencyProperty AddNavigationCommandProperty =
            DependencyProperty.Register(
                "AddNavigationCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        public static readonly DependencyProperty AddPointCommandProperty =
            DependencyProperty.Register(
                "AddPointCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        public static readonly DependencyProperty AddMacroButtonCommandProperty =
            DependencyProperty.Register(
                "AddMacroButtonCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        public static readonly DependencyProperty AddAudioButtonCommandProperty =
            DependencyProperty.Register(
                "AddAudioButtonCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        public static readonly DependencyProperty AddInformationLabelCommandProperty =
            DependencyProperty.Register(
                "AddInformationLabelCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        public static readonly DependencyProperty AddSmokeControlDeviceCommandProperty =
            DependencyProperty.Register(
                "AddSmokeControlDeviceCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Grouping commands are kept in their own pair of slots; a null value simply means no
        /// command is bound.
        /// </summary>
        public static readonly DependencyProperty GroupCommandProperty =
            DependencyProperty.Register(
                "GroupCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        public static readonly DependencyProperty UngroupCommandProperty =
            DependencyProperty.Register(
                "UngroupCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Start of the z-order command slots (front, back, forward), each registered the same way
        /// as the others.
        /// </summary>
        public static readonly DependencyProperty MoveFrontCommandProperty =
            DependencyProperty.Register(
                "MoveFrontCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        public static readonly DependencyProperty MoveBackCommandProperty =
            DependencyProperty.Register(
                "MoveBackCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        public static readonly DependencyProperty MoveForwardCommandProperty =
            DependencyProperty.Register(
                "MoveForwardCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Start of the transform command slots (rotate and the two flips); like every command
        /// property here, none has a change callback.
        /// </summary>
        public static readonly DependencyProperty RotateRightCommandProperty =
            DependencyProperty.Register(
                "RotateRightCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        public static readonly DependencyProperty FlipVerticalCommandProperty =
            DependencyProperty.Register(
                "FlipVerticalCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        public static readonly DependencyProperty FlipHorizontalCommandProperty =
            DependencyProperty.Register(
                "FlipHorizontalCommand",
                typeof(ICommand),
                typeof(ToolbarControl),
                new PropertyMetadata(null)
            );

        /// <summary>
        /// Defaults to a fixed font family name and binds two-way; nothing checks that the value
        /// appears in FontNames.
        /// </summary>
        public static readonly DependencyProperty FontNameProperty =
            DependencyProperty.Register(
                "FontName",
                typeof(string),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata("Honeywell Cond", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        /// <summary>
        /// The default is cast to double because DependencyProperty.Register throws when the boxed
        /// default's type differs from the property type; a bare 8 would box as int.
        /// </summary>
        public static readonly DependencyProperty FontHeightProperty =
            DependencyProperty.Register(
                "FontHeight",
                typeof(double),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata((double)8, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        /// <summary>
        /// Line width defaults to 1.0, with the same double cast for the same reason as FontHeight.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register(
                "LineWidth",
                typeof(double),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata((double)1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        /// <summary>
        /// Line style starts as Solid and binds two-way, so a toolbar choice is written back to the
        /// host.
        /// </summary>
        public static readonly DependencyProperty LineStyleProperty =
            DependencyProperty.Register(
                "LineStyle",
                typeof(LineStyleEnum),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata(LineStyleEnum.Solid, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        /// <summary>
        /// Hatch style starts as None; it is also forced back to None by OnFillOpacityChanged
        /// whenever FillOpacity turns false.
        /// </summary>
        public static readonly DependencyProperty HatchStyleProperty =
            DependencyProperty.Register(
                "HatchStyle",
                typeof(HatchStyleEnum),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata(HatchStyleEnum.None, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        /// <summary>
        /// The default(Color) value has every channel at zero, so the line color starts as fully
        /// transparent black until the host binds a real color.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register(
                "LineColor",
                typeof(Color),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata(default(Color), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        /// <summary>
        /// Unlike the other fill properties, this metadata has no BindsTwoWayByDefault flag, so
        /// bindings default to one-way; the host states whether a fill color applies.
        /// </summary>
        public static readonly DependencyProperty HasFillColorProperty =
            DependencyProperty.Register(
                "HasFillColor",
                typeof(bool),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata(false, OnHasFillColorChanged)
            );

        /// <summary>
        /// Runs on every real change of HasFillColor but acts only when the new value is false;
        /// clearing IsFillEnabled then cascades through OnFillEnabledChanged and
        /// OnFillOpacityChanged. Setting HasFillColor back to true does not re-enable the fill:
        /// IsFillEnabled stays false until FillColor changes again or something sets it directly.
        /// </summary>
        private static void OnHasFillColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var sender = (ToolbarControl)d;
            if (!sender.HasFillColor) {
                sender.IsFillEnabled = false;
            }
        }

        /// <summary>
        /// Two-way fill color with a callback that derives IsFillEnabled from it.
        /// </summary>
        public static readonly DependencyProperty FillColorProperty =
            DependencyProperty.Register(
                "FillColor",
                typeof(Color),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata(default(Color), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFillColorChanged)
            );

        /// <summary>
        /// Derives IsFillEnabled from the new color, reading HasFillColor as it is at that moment,
        /// so the order of updates matters. Example: with HasFillColor true, setting Colors.Red
        /// gives IsFillEnabled true; then setting Colors.Transparent gives false, which clears
        /// FillOpacity and resets HatchStyle. If FillColor changes while HasFillColor is still
        /// false, the fill stays off even after HasFillColor later becomes true. Only the exact
        /// Colors.Transparent value (alpha 0, white channels) counts as transparent;
        /// default(Color), which is alpha 0 with black channels, compares unequal and so leaves the
        /// fill enabled.
        /// </summary>
        private static void OnFillColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var sender = (ToolbarControl)d;
            if (sender.HasFillColor) {
                sender.IsFillEnabled = ((Color)e.NewValue) != Colors.Transparent;
            } else {
                sender.IsFillEnabled = false;
            }
        }

        /// <summary>
        /// Two-way, so the resets made by the callbacks above reach the host's bound source as well
        /// as the toolbar.
        /// </summary>
        public static readonly DependencyProperty IsFillEnabledProperty =
            DependencyProperty.Register(
                "IsFillEnabled",
                typeof(bool),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFillEnabledChanged)
            );

        /// <summary>
        /// Switching the fill off also switches off FillOpacity; switching it on leaves FillOpacity
        /// unchanged. WPF raises this callback only when the value actually changes, so a repeated
        /// false does not cascade again.
        /// </summary>
        private static void OnFillEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var sender = (ToolbarControl)d;
            if (!sender.IsFillEnabled) {
                sender.FillOpacity = false;
            }
        }

        /// <summary>
        /// A boolean flag rather than a numeric opacity; it defaults to false and binds two-way.
        /// </summary>
        public static readonly DependencyProperty FillOpacityProperty =
            DependencyProperty.Register(
                "FillOpacity",
                typeof(bool),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnFillOpacityChanged)
            );

        /// <summary>
        /// Last link of the fill chain: HasFillColor false → IsFillEnabled false → FillOpacity
        /// false → HatchStyle None. Each step fires only if its value really changed, so HatchStyle
        /// is reset only when FillOpacity moves from true to false.
        /// </summary>
        private static void OnFillOpacityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var sender = (ToolbarControl)d;
            if (!sender.FillOpacity) {
                sender.HatchStyle = HatchStyleEnum.None;
            }
        }

        /// <summary>
        /// Font style flags are independent two-way booleans; no callback links them to each other
        /// or to HasTextProperties.
        /// </summary>
        public static readonly DependencyProperty IsFontUnderlinedProperty =
            DependencyProperty.Register(
                "IsFontUnderlined",
                typeof(bool),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );


        /// <summary>
        /// Bold flag, registered the same way as the underline flag.
        /// </summary>
        public static readonly DependencyProperty IsFontBoldProperty =
            DependencyProperty.Register(
                "IsFontBold",
                typeof(bool),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );


        /// <summary>
        /// Italic flag, registered the same way as the other font flags.
        /// </summary>
        public static readonly DependencyProperty IsFontItalicizedProperty =
            DependencyProperty.Register(
                "IsFontItalicized",
                typeof(bool),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );



        /// <summary>
        /// Grid flag, defaulting to off and bound two-way.
        /// </summary>
        public static readonly DependencyProperty IsGridEnabledProperty =
            DependencyProperty.Register(
                "IsGridEnabled",
                typeof(bool),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        /// <summary>
        /// Simulation flag, defaulting to off and bound two-way; its wrapper below casts without a
        /// fallback.
        /// </summary>
        public static readonly DependencyProperty IsSimulatingEventsProperty =
            DependencyProperty.Register(
                "IsSimulatingEvents",
                typeof(bool),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        /// <summary>
        /// The active tool starts as Select and binds two-way, so picking a tool in the toolbar
        /// updates the host.
        /// </summary>
        public static readonly DependencyProperty ToolProperty =
            DependencyProperty.Register(
                "Tool",
                typeof(ToolEnum),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata(ToolEnum.Select, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        /// <summary>
        /// Capability flags such as this one use plain PropertyMetadata, so bindings default to
        /// one-way: the host reports which property groups apply to the current selection, and the
        /// toolbar only reads them.
        /// </summary>
        public static readonly DependencyProperty HasTextPropertiesProperty =
            DependencyProperty.Register(
                "HasTextProperties",
                typeof(bool),
                typeof(ToolbarControl),
                new PropertyMetadata(false)
            );
        /// <summary>
        /// Same one-way capability pattern as HasTextProperties.
        /// </summary>
        public static readonly DependencyProperty HasActionPropertiesProperty =
            DependencyProperty.Register(
                "HasActionProperties",
                typeof(bool),
                typeof(ToolbarControl),
                new PropertyMetadata(false)
           );
        /// <summary>
        /// One-way capability flag for line style, defaulting to false.
        /// </summary>
        public static readonly DependencyProperty HasLineStyleProperty =
            DependencyProperty.Register(
                "HasLineStyle",
                typeof(bool),
                typeof(ToolbarControl),
                new PropertyMetadata(false)
           );
        /// <summary>
        /// One-way capability flag for line color, defaulting to false.
        /// </summary>
        public static readonly DependencyProperty HasLineColorProperty =
            DependencyProperty.Register(
                "HasLineColor",
                typeof(bool),
                typeof(ToolbarControl),
                new PropertyMetadata(false)
           );

        /// <summary>
        /// Registered read-only and kept private, so only this class can set the font list, through
        /// the key; outside code and bindings can only read it.
        /// </summary>
        private static readonly DependencyPropertyKey FontNamesPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "FontNames",
                typeof(System.Collections.IEnumerable),
                typeof(ToolbarControl),
                new FrameworkPropertyMetadata()
            );

        /// <summary>
        /// The public identifier that bindings and GetValue use to read FontNames; SetValue with it
        /// throws because the property is read-only.
        /// </summary>
        public static readonly DependencyProperty FontNamesProperty = FontNamesPropertyKey.DependencyProperty;

        /// <summary>
        /// The section enable flags are one-way, default to false and have no callbacks; the host
        /// switches them.
        /// </summary>
        public static readonly DependencyProperty EnableDrawSectionProperty =
            DependencyProperty.Register(
                "EnableDrawSection",
                typeof(bool),
                typeof(ToolbarControl),
                new PropertyMetadata(false)
            );

        /// <summary>
        /// Same pattern as EnableDrawSection.
        /// </summary>
        public static readonly DependencyProperty EnableImageSectionProperty =
            DependencyProperty.Register(
                "EnableImageSection",
                typeof(bool),
                typeof(ToolbarControl),
                new PropertyMetadata(false)
            );

        /// <summary>
        /// Same pattern as EnableDrawSection.
        /// </summary>
        public static readonly DependencyProperty EnableViewSectionProperty =
            DependencyProperty.Register(
                "EnableViewSection",
                typeof(bool),
                typeof(ToolbarControl),
                new PropertyMetadata(false)
            );

        /// <summary>
        /// Builds the control and fills the font list once; fonts installed later do not appear
        /// until a new instance is created.
        /// </summary>
        public ToolbarControl() {

            // Loads the control's markup, so the named elements and bindings exist before any
            // property work follows.
            InitializeComponent();

            // Orders the installed families by their Source name using the default string
            // comparer, projects each to that name and materializes a List, so FontNames holds a
            // fixed snapshot of strings and never enumerates the lazy query again; duplicate names
            // are not removed.
            FontNames = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.OrderBy(Fonts.SystemFontFamilies, font => font.Source), font => font.Source));
        }


        /// <summary>
        /// CLR wrapper over the dependency property; bindings and styles call GetValue/SetValue
        /// directly and skip these accessors, so logic added to a setter would not run for bound
        /// changes and belongs in a change callback instead.
        /// </summary>
        public ICommand SetLineColorCommand {
            get { return (ICommand)GetValue(SetLineColorCommandProperty); }
            set { SetValue(SetLineColorCommandProperty, value); }
        }


        public ICommand SetFillColorCommand {
            get { return (ICommand)GetValue(SetFillColorCommandProperty); }
            set { SetValue(SetFillColorCommandProperty, value); }
        }



        public ICommand SetFillOpacityCommand {
            get { return (ICommand)GetValue(SetFillOpacityCommandProperty); }
            set { SetValue(SetFillOpacityCommandProperty, value); }
        }



        public ICommand AddImageCommand {
            get { return (ICommand)GetValue(AddImageCommandProperty); }
            set { SetValue(AddImageCommandProperty, value); }
        }



        public ICommand AddBackgroundCommand {
            get { return (ICommand)GetValue(AddBackgroundCommandProperty); }
            set { SetValue(AddBackgroundCommandProperty, value); }
        }



        public ICommand AddScreenCommand {
            get { return (ICommand)GetValue(AddScreenCommandProperty); }
            set { SetValue(AddScreenCommandProperty, value); }
        }



        public ICommand AddNavigationCommand {
            get { return (ICommand)GetValue(AddNavigationCommandProperty); }
            set { SetValue(AddNavigationCommandProperty, value); }
        }



        public ICommand AddPointCommand {
            get { return (ICommand)GetValue(AddPointCommandProperty); }
            set { SetValue(AddPointCommandProperty, value); }
        }



        public ICommand AddMacroButtonCommand {
            get { return (ICommand)GetValue(AddMacroButtonCommandProperty); }
            set { SetValue(AddMacroButtonCommandProperty, value); }
        }



        public ICommand AddAudioButtonCommand {
            get { return (ICommand)GetValue(AddAudioButtonCommandProperty); }
            set { SetValue(AddAudioButtonCommandProperty, value); }
        }



        public ICommand AddInformationLabelCommand {
            get { return (ICommand)GetValue(AddInformationLabelCommandProperty); }
            set { SetValue(AddInformationLabelCommandProperty, value); }
        }



        public ICommand AddSmokeControlDeviceCommand {
            get { return (ICommand)GetValue(AddSmokeControlDeviceCommandProperty); }
            set { SetValue(AddSmokeControlDeviceCommandProperty, value); }
        }



        public ICommand GroupCommand {
            get { return (ICommand)GetValue(GroupCommandProperty); }
            set { SetValue(GroupCommandProperty, value); }
        }



        public ICommand UngroupCommand {
            get { return (ICommand)GetValue(UngroupCommandProperty); }
            set { SetValue(UngroupCommandProperty, value); }
        }



        public ICommand MoveFrontCommand {
            get { return (ICommand)GetValue(MoveFrontCommandProperty); }
            set { SetValue(MoveFrontCommandProperty, value); }
        }



        public ICommand MoveBackCommand {
            get { return (ICommand)GetValue(MoveBackCommandProperty); }
            set { SetValue(MoveBackCommandProperty, value); }
        }



        public ICommand MoveForwardCommand {
            get { return (ICommand)GetValue(MoveForwardCommandProperty); }
            set { SetValue(MoveForwardCommandProperty, value); }
        }



        public ICommand RotateRightCommand {
            get { return (ICommand)GetValue(RotateRightCommandProperty); }
            set { SetValue(RotateRightCommandProperty, value); }
        }



        public ICommand FlipVerticalCommand {
            get { return (ICommand)GetValue(FlipVerticalCommandProperty); }
            set { SetValue(FlipVerticalCommandProperty, value); }
        }



        public ICommand FlipHorizontalCommand {
            get { return (ICommand)GetValue(FlipHorizontalCommandProperty); }
            set { SetValue(FlipHorizontalCommandProperty, value); }
        }

        /// <summary>
        /// Uses as string, so the getter returns null only if someone has stored null; otherwise it
        /// yields the registered default or the bound name.
        /// </summary>
        public string FontName {
            get { return GetValue(FontNameProperty) as string; }
            set { SetValue(FontNameProperty, value); }
        }

        public double FontHeight {
            // The nullable cast with a fallback of 8 mirrors the registered default and matters
            // only if GetValue returns null, which the value-typed registration does not produce.
            get { return (double?)GetValue(FontHeightProperty) ?? 8; }
            set { SetValue(FontHeightProperty, value); }
        }

        public double LineWidth {
            // Falls back to 1, matching the registered LineWidth default.
            get { return (double?)GetValue(LineWidthProperty) ?? 1; }
            set { SetValue(LineWidthProperty, value); }
        }

        public LineStyleEnum LineStyle {
            // Falls back to Solid, matching the registered LineStyle default.
            get { return (LineStyleEnum?)GetValue(LineStyleProperty) ?? LineStyleEnum.Solid; }
            set { SetValue(LineStyleProperty, value); }
        }

        public HatchStyleEnum HatchStyle {
            // Falls back to None, the same value the fill chain resets HatchStyle to.
            get { return (HatchStyleEnum?)GetValue(HatchStyleProperty) ?? HatchStyleEnum.None; }
            set { SetValue(HatchStyleProperty, value); }
        }

        public Color LineColor {
            // Falls back to default(Color), the same transparent black used as the registered
            // default.
            get { return (Color?)GetValue(LineColorProperty) ?? default(Color); }
            set { SetValue(LineColorProperty, value); }
        }

        public bool HasFillColor {
            // Setting false here starts the fill reset chain through OnHasFillColorChanged.
            get { return (bool?)GetValue(HasFillColorProperty) ?? false; }
            set { SetValue(HasFillColorProperty, value); }
        }

        public Color FillColor {
            // Setting a value here triggers OnFillColorChanged, which recomputes IsFillEnabled.
            get { return (Color?)GetValue(FillColorProperty) ?? default(Color); }
            set { SetValue(FillColorProperty, value); }
        }

        public bool IsFillEnabled {
            // Setting false here clears FillOpacity through OnFillEnabledChanged.
            get { return (bool?)GetValue(IsFillEnabledProperty) ?? false; }
            set { SetValue(IsFillEnabledProperty, value); }
        }

        public bool FillOpacity {
            // Setting false here resets HatchStyle through OnFillOpacityChanged.
            get { return (bool?)GetValue(FillOpacityProperty) ?? false; }
            set { SetValue(FillOpacityProperty, value); }
        }

        public bool IsFontUnderlined {
            get { return (bool?)GetValue(IsFontUnderlinedProperty) ?? false; }
            set { SetValue(IsFontUnderlinedProperty, value); }
        }

        public bool IsFontBold {
            get { return (bool?)GetValue(IsFontBoldProperty) ?? false; }
            set { SetValue(IsFontBoldProperty, value); }
        }

        public bool IsFontItalicized {
            get { return (bool?)GetValue(IsFontItalicizedProperty) ?? false; }
            set { SetValue(IsFontItalicizedProperty, value); }
        }

        public bool IsGridEnabled {
            get { return (bool?)GetValue(IsGridEnabledProperty) ?? false; }
            set { SetValue(IsGridEnabledProperty, value); }
        }

        public bool IsSimulatingEvents
        {
            // Casts straight to bool with no fallback; the registered default of false keeps the
            // stored value non-null, so the cast succeeds.
            get { return (bool)GetValue(IsSimulatingEventsProperty); }
            set { SetValue(IsSimulatingEventsProperty, value); }
        }

        public ToolEnum Tool {
            // Falls back to Select, matching the registered Tool default.
            get { return (ToolEnum?)GetValue(ToolProperty) ?? ToolEnum.Select; }
            set { SetValue(ToolProperty, value); }
        }

        public bool HasTextProperties {
            // Read by the toolbar and normally set by the host; there is no callback.
            get { return (bool?)GetValue(HasTextPropertiesProperty) ?? false; }
            set { SetValue(HasTextPropertiesProperty, value); }
        }

        public bool HasActionProperties {
            get { return (bool?)GetValue(HasActionPropertiesProperty) ?? false; }
            set { SetValue(HasActionPropertiesProperty, value); }
        }

        public bool HasLineStyle {
            get { return (bool?)GetValue(HasLineStyleProperty) ?? false; }
            set { SetValue(HasLineStyleProperty, value); }
        }

        public bool HasLineColor {
            get { return (bool?)GetValue(HasLineColorProperty) ?? false; }
            set { SetValue(HasLineColorProperty, value); }
        }

        public System.Collections.IEnumerable FontNames {
            get { return (System.Collections.IEnumerable)GetValue(FontNamesProperty); }
            // The private setter writes through the read-only key; it is used only by the
            // constructor.
            private set { SetValue(FontNamesPropertyKey, value); }
        }

        public bool EnableDrawSection {
            // Falls back to false, matching the registered default; the same holds for the two
            // section flags below.
            get { return (bool?)GetValue(EnableDrawSectionProperty) ?? false; }
            set { SetValue(EnableDrawSectionProperty, value); }
        }

        public bool EnableImageSection {
            // Same fallback pattern as EnableDrawSection.
            get { return (bool?)GetValue(EnableImageSectionProperty) ?? false; }
            set { SetValue(EnableImageSectionProperty, value); }
        }

        public bool EnableViewSection {
            // Same fallback pattern as EnableDrawSection; this is the last of the section flags.
            get { return (bool?)GetValue(EnableViewSectionProperty) ?? false; }
            set { SetValue(EnableViewSectionProperty, value); }
        }
    }
}
